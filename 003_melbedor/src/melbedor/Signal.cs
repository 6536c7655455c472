
/*
 * Keeps a growable table of signal states in m_st, where a negative value marks a free slot. add
 * reuses the lowest free slot or grows the table by one, remove frees a slot by writing -1, and
 * setSt changes only occupied slots.
 */
namespace melbedor
{
	internal class Signal
	{
		public static sbyte[] m_st;
		/// <summary>
		/// Returns the lowest free index, growing the table when none is free; the slot it returns
		/// starts with state 5.
		/// </summary>
		public static int add()
		{
			int i = 0;
			while(i < Signal.size())
			{
				if(Signal.isValid(i) == 0)
				{
					break;
				}
				i++;
			}
			if(i == Signal.size())
			{
				Signal.resize(i + 1);
			}
			Signal.m_st[i] = 5;
			return i;
		}
		public static byte isValid(int n)
		{
			byte result;
			if(n >= 0 && n < Signal.size() && Signal.m_st[n] >= 0)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public static byte remove(int n)
		{
			byte result;
			if(n < 0 || n >= Signal.size())
			{
				result = 0;
			}
			else
			{
				Signal.m_st[n] = -1;
				result = 1;
			}
			return result;
		}
		public static void resize(int n)
		{
			Signal.m_st = TUJLib.arrayresize(Signal.m_st, n, -1);
		}
		public static void setSt(int n, int v)
		{
			if(Signal.isValid(n) != 0)
			{
				Signal.m_st[n] = (sbyte)v;
			}
		}
		public static int size()
		{
			int result;
			if(Signal.m_st == null)
			{
				result = 0;
			}
			else
			{
				result = Signal.m_st.Length;
			}
			return result;
		}
	}
}
