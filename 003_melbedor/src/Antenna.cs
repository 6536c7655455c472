using System;

/// <summary>
/// Signal heads on the rail grid, one per point (z, y, x), kept in parallel arrays; a slot is free
/// while its type m_t is -1. Types: 0 a plain joint, 1 a block boundary, 2 a junction branch, 3 a
/// signal set by the player.
/// </summary>
class Antenna {

	public static sbyte[] m_t;
	public static short[] m_z;
	public static int[] m_y;
	public static int[] m_x;

	/// <summary>
	/// Returns the antenna already at the point, keeping its type, or a new one of type t in the
	/// lowest free slot.
	/// </summary>
	public static int add(int t, int z, int y, int x) {

		int i = searchIndex(z, y, x);

		if (i >= 0) {
			return i;
		}

		for (i = 0; i < size(); i++) {
			if (isValid(i) == 0) {
				break;
			}
		}

		if (i == size()) {
			resize(i + 1);
		}

		m_t[i] = (sbyte) t;
		m_z[i] = (short) z;
		m_y[i] = y;
		m_x[i] = x;

		return i;
	}

	/// <summary>
	/// -1 for a free slot or an index out of range.
	/// </summary>
	public static int getType(int n) {

		if (isValid(n) == 0) {
			return -1;
		}

		return m_t[n];
	}

	public static int getType(int z, int y, int x) {

		return getType(searchIndex(z, y, x));
	}

	/// <summary>
	/// Above the ground at its point, as Train_rs.isElevated tests a car.
	/// </summary>
	public static byte isElevated(int n) {

		if ((float) m_z[n] > Map.getZ_RYX(m_y[n], m_x[n])) {
			return 1;
		}

		return 0;
	}

	public static byte isValid(int n) {

		if (n < 0 || n >= size()) {
			return 0;
		}

		if (m_t[n] >= 0) {
			return 1;
		}

		return 0;
	}

	public static void resize(int n) {

		// New slots are filled with -1 so they count as free.
		m_t = TUJLib.arrayresize(m_t, n, -1);
		m_z = TUJLib.arrayresize(m_z, n);
		m_y = TUJLib.arrayresize(m_y, n);
		m_x = TUJLib.arrayresize(m_x, n);
	}

	public static int searchIndex(int z, int y, int x) {

		for (int i = size() - 1; i >= 0; i--) {

			if (isValid(i) != 0 && m_z[i] == z && m_y[i] == y && m_x[i] == x) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns 0, and changes nothing, when n is no live antenna (a dead end gives -1 from
	/// Heisoku.division) or has type t already (setSignal charges only for a 1).
	/// </summary>
	public static byte setType(int n, int t) {

		if (isValid(n) == 0 || m_t[n] == t) {
			return 0;
		}

		m_t[n] = (sbyte) t;

		return 1;
	}

	public static int size() {

		if (m_t == null) {
			return 0;
		}

		return m_t.Length;
	}
}
