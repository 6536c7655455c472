/// <summary>
/// Turns the packed keypad mask into per-key events for 20 slots. initKey must run first to fill
/// m_iaKA; each scanKey call then updates an event code in m_sbaKey and a millisecond timer in
/// m_swaKey for every slot, and the isKey methods read those codes.
/// </summary>
abstract class CanvasEx : DJCanvas
{
	public static int[] m_iaKA = new int[20];
	public static sbyte[] m_sbaKey = new sbyte[20];
	public static short[] m_swaKey = new short[20];

	//---------------------------------------------------------------------
	public void initKey()
	{
		// Slots 0–3 take kUp, kDown, kLeft and kRight from Activity._getKeypadState, 4 kSelect,
		// 6–7 kStar and kPound, 8–9 kSoft1 and kSoft2, 10–19 the digits; slot 5 also holds bit 0,
		// so either k0 or kSoft1 triggers it.
		m_iaKA[0] = 131072;
		m_iaKA[1] = 524288;
		m_iaKA[2] = 65536;
		m_iaKA[3] = 262144;
		m_iaKA[4] = 1048576;
		m_iaKA[5] = 2097153;
		m_iaKA[6] = 1024;
		m_iaKA[7] = 2048;
		m_iaKA[8] = 2097152;
		m_iaKA[9] = 4194304;
		m_iaKA[10] = 1;
		m_iaKA[11] = 2;
		m_iaKA[12] = 4;
		m_iaKA[13] = 8;
		m_iaKA[14] = 16;
		m_iaKA[15] = 32;
		m_iaKA[16] = 64;
		m_iaKA[17] = 128;
		m_iaKA[18] = 256;
		m_iaKA[19] = 512;
	}

	//---------------------------------------------------------------------
	public byte isKeyCancel()
	{
		// Only the first-press code 1 counts here, while the direction checks also accept the
		// repeat code 2.
		return (byte)(m_sbaKey[5] == 1 ? 1 : 0);
	}
	//---------------------------------------------------------------------
	public byte isKeyDown()
	{
		return (byte)(m_sbaKey[1] != 0 ? 1 : 0);
	}
	//---------------------------------------------------------------------
	public byte isKeyLeft()
	{
		return (byte)(m_sbaKey[2] != 0 ? 1 : 0);
	}
	//---------------------------------------------------------------------
	public byte isKeyRight()
	{
		return (byte)(m_sbaKey[3] != 0 ? 1 : 0);
	}
	//---------------------------------------------------------------------
	public byte isKeySelect()
	{
		return (byte)(m_sbaKey[4] == 1 ? 1 : 0);
	}
	//---------------------------------------------------------------------
	public byte isKeyUp()
	{
		return (byte)(m_sbaKey[0] != 0 ? 1 : 0);
	}

	//---------------------------------------------------------------------
	public int scanKey(int ms)
	{
		int state = getKeypadState();
		ms = ms > 1 ? ms : 1;
		for(int i = 0; i < m_iaKA.Length; i++)
		{
			// On release a positive timer resets to 0; otherwise it counts down by ms and stops at
			// -32768 rather than wrapping the short.
			if((state & m_iaKA[i]) == 0)
			{
				if(m_swaKey[i] > 0)
				{
					m_swaKey[i] = 0;
				}
				else
				{
					m_swaKey[i] -= (short)
							(ms < (m_swaKey[i] + 32768) ? ms : (m_swaKey[i] + 32768));
				}
				m_sbaKey[i] = 0;
			}
			else
			{
				// A fresh press gives code 1. While the key is held the timer grows by ms, and
				// code 2 appears each time it reaches 192, after which it drops to 160: with ms =
				// 16 that is code 1, ten frames of 0, code 2, then code 2 every second frame.
				if(m_sbaKey[i] == 0 && m_swaKey[i] <= 0)
				{
					m_sbaKey[i] = 1;
					m_swaKey[i] = (short)ms;
				}
				else
				{
					m_swaKey[i] += (short)ms;
					if(m_swaKey[i] < 192)
					{
						m_sbaKey[i] = 0;
					}
					else
					{
						m_sbaKey[i] = 2;
						m_swaKey[i] = 160;
					}
				}
			}
		}
		return state;
	}
}
