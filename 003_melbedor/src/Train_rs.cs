/// <summary>
/// Keeps the cars of every train in parallel static arrays indexed by car slot. Each car has two
/// ends, front at rs*2 and rear at rs*2+1, and each end stores a rail index, a position on that
/// rail and cached z/y/x values; each car also has an eight-int outline. Cars are chained through
/// m_ac, so a train is named by its head car (st) and walked toward the tail through rs*2+1 links
/// or toward the head through rs*2 links. add allocates a train, setTrain places it, advance moves
/// it and re-claims Heisoku blocks when an end changes rail, and reverse turns it around. renewRZYX
/// must refresh the cached coordinates before the integer getters, isElevated or setAS4R read them.
/// </summary>
internal class Train_rs
{
	/// <summary>
	/// Two links per car: [rs*2] is the car toward the head (-1 at the head) and [rs*2+1] is the
	/// car toward the tail (-1 at the tail). The value -2 in [rs*2] marks a free slot, which
	/// isValid and add rely on.
	/// </summary>
	public static short[] m_ac;
	/// <summary>
	/// Rail index per car end (front at rs*2, rear at rs*2+1). The Rail.DIR bit is toggled for
	/// direction and masked off with Rail.MASK to get the rail index.
	/// </summary>
	public static int[] m_ari;
	/// <summary>
	/// Position of each car end on its rail, in the unit that um2cm divides by 103680. The value
	/// falls as the train advances, and zero or below means the end has run off its current rail.
	/// </summary>
	public static int[] m_arp;
	/// <summary>
	/// Value stored by add for each car and subtracted by getPassageMonth.
	/// </summary>
	public static short[] m_gym;
	/// <summary>
	/// Cached integer z/y/x per car end, written only by renewRZYX from the rail position truncated
	/// by um2cm.
	/// </summary>
	public static int[] m_az;
	public static int[] m_ay;
	public static int[] m_ax;
	/// <summary>
	/// Four (y,x) vertices per car, eight ints from rs*8. All -1 after eraseAS4.
	/// </summary>
	public static int[] m_as4;
	/// <summary>
	/// Builds a train of rc cars recursively and returns its first slot, with fr as that car's
	/// head-side link. Setting m_ac[rs*2] before recursing marks the slot as used, so the nested
	/// call finds a different one. When no slot is free the arrays grow by exactly one.
	/// </summary>
	public static short add(int rc, int fr, int gym)
	{
		short rs = 0;
		while (rs < size() && isValid(rs) != 0)
		{
			rs++;
		}

		if (rs == size())
		{
			resize(rs + 1);
		}

		m_ac[rs * 2] = (short)fr;
		m_gym[(int)rs] = (short)gym;
		rc--;
		if (rc > 0)
		{
			short num = add(rc, rs, gym);
			m_ac[rs * 2 + 1] = num;
		}
		else
		{
			m_ac[rs * 2 + 1] = -1;
		}

		short result = rs;
		return result;
	}

	/// <summary>
	/// Moves the whole train forward by l position units. It subtracts l from both ends of every
	/// car from re toward the head, then repeats advance_main until a pass changes no rail. If any
	/// end changed rail, the train's blocks are released and claimed again from the head. Returns 1
	/// when the head's front position is zero or below.
	/// </summary>
	public static byte advance(int l, int ti, int re, int len)
	{
		int num = re;
		while (num != -1)
		{
			int num2 = num * 2;
			m_arp[num2] -= l;
			m_arp[num2 + 1] -= l;
			num = m_ac[num * 2];
		}

		byte b = 0;
		byte b2;
		do
		{
			// advance_main returns 1 when any end switched rail, so the loop ends after the first
			// pass that switches none.
			byte b3 = advance_main(re, len);
			b |= b3;
			b2 = b3;
		}
		while (b2 != 0);

		int si = getSI(re);
		if (b != 0)
		{
			Heisoku.delTrain(ti);
			setHeisoku(ti, si, 1);
		}

		if (getRailPos(si, 0) <= 0)
		{
			b2 = 1;
		}
		else
		{
			b2 = 0;
		}

		byte b4 = b2;
		byte result = b4;
		return result;
	}

	/// <summary>
	/// Walks from re toward the head and moves each end whose position is zero or below onto a new
	/// rail. Returns 1 if any end was moved.
	/// </summary>
	public static byte advance_main(int re, int len)
	{
		int num2;
		byte result = 0;
		byte b;
		do
		{
			b = 0;
			int num = re;
			while (num != -1)
			{
				num2 = num * 2;
				if (m_arp[num2 + 1] <= 0)
				{
					result = 1;
					int ri = m_ari[num2 + 1] ^ Rail.DIR;
					// With no connection 1, the rear moves to connection 0 of the reversed rail
					// and gains that rail's length. Otherwise it goes to the front's rail, len-2
					// units behind it, which is the same spacing setTrain uses.
					if (Rail.getConnect(ri, 1) < 0)
					{
						m_ari[num2 + 1] = Rail.getConnect(ri, 0) ^ Rail.DIR;
						m_arp[num2 + 1] += Rail.length_um(m_ari[num2 + 1] & Rail.MASK);
					}
					else
					{
						m_ari[num2 + 1] = m_ari[num2];
						m_arp[num2 + 1] = m_arp[num2] + (len - 2) * 103680;
					}

					if (m_arp[num2 + 1] < 0 && result == 0)
					{
						b = 1;
					}
				}

				if (m_arp[num2] <= 0)
				{
					// The head car's front is never moved here, so advance leaves it at zero or
					// below and reports that to its caller.
					if (m_ac[num * 2] == -1)
					{
						break;
					}

					result = 1;
					int num3 = m_ac[num2] * 2 + 1;
					m_ari[num2] = m_ari[num3];
					// The front is placed 2 units (207360) past the rear of the car ahead, which
					// matches the gap setTrain leaves between cars.
					m_arp[num2] = m_arp[num3] + 207360;
					if (m_arp[num2] < 0 && result == 0)
					{
						b = 1;
					}
				}

				num = m_ac[num * 2];
			}
		}
		while (b != 0);

		byte result2 = result;
		return result2;
	}

	public static int count()
	{
		int num = 0;
		for (int num2 = size() - 1; num2 >= 0; num2--)
		{
			if (isValid(num2) != 0)
			{
				num++;
			}
		}

		int result = num;
		return result;
	}

	/// <summary>
	/// Collects the cars from st to the tail in order. The buffer holds 99 cars and is then trimmed
	/// to the count.
	/// </summary>
	public static int[] getAllRS(int st)
	{
		int[] array = null;
		array = new int[99];
		int num = 0;
		do
		{
			array[num] = st;
			num++;
			st = m_ac[st * 2 + 1];
		}
		while (st != -1);

		int[] result = TUJLib.arrayresize(array, num);
		return result;
	}

	public static int getAngleYX360(int st, int n)
	{
		// When both ends of car n are on the same rail, that rail's angle is used with the
		// direction bit toggled. Otherwise the angle comes from the vector between the two end
		// positions.
		int index = getIndex(st, n * 2);
		int result;
		if (m_ari[index] == m_ari[index + 1])
		{
			result = Rail.getAngleYX360(m_ari[index] ^ Rail.DIR);
		}
		else
		{
			result = TUJLib.getAngleYX360(getVectorYX(st, n));
		}

		return result;
	}

	public static float getAngleYX360f(int st, int n)
	{
		int index = getIndex(st, n * 2);
		float result;
		if (m_ari[index] == m_ari[index + 1])
		{
			result = Rail.getAngleYX360f(m_ari[index] ^ Rail.DIR);
		}
		else
		{
			result = TUJLib.getAngleYX360f(getVectorYXf(st, n));
		}

		return result;
	}

	public static float getAngleZ(int st, int n)
	{
		int rSIndex = getRSIndex(st, n);
		float result;
		if (m_ari[rSIndex * 2] == m_ari[rSIndex * 2 + 1])
		{
			result = Rail.getAngleZ(m_ari[rSIndex * 2] ^ Rail.DIR);
		}
		else
		{
			// The slope comes from the z difference of the two ends divided by 200. For example, a
			// difference of 100 gives asin(0.5).
			result = FastMath.asin((float)(((double)getRZf(rSIndex * 2) - (double)getRZf(rSIndex * 2 + 1)) / 200.0));
		}

		return result;
	}

	/// <summary>
	/// p numbers the ends along the train: car p/2 from st, with p&amp;1 choosing front or rear.
	/// For example, p=5 gives car 2 and its rear end, at rsIndex*2+1.
	/// </summary>
	public static int getIndex(int st, int p)
	{
		int rSIndex = getRSIndex(st, p / 2);
		int result;
		if (rSIndex == -1)
		{
			result = -1;
		}
		else
		{
			result = rSIndex * 2 + (p & 1);
		}

		return result;
	}

	public static int getRailMaxSP_km(int n)
	{
		int maxSP_km = Rail.getMaxSP_km(getRI(n, 0));
		return maxSP_km;
	}

	public static int getRCZ(int st, int n)
	{
		int rSIndex = getRSIndex(st, n);
		// Integer mean of the cached z of both ends, truncated.
		int result = (m_az[rSIndex * 2] + m_az[rSIndex * 2 + 1]) / 2;
		return result;
	}

	public static float getRCZf(int rs)
	{
		float result = (float)(((double)getRZf(rs, 0) + (double)getRZf(rs, 1)) / 2.0);
		return result;
	}

	public static float getRCZf(int st, int n)
	{
		float rCZf = getRCZf(getRSIndex(st, n));
		return rCZf;
	}

	public static int getRCY(int ri)
	{
		int result = (m_ay[ri * 2] + m_ay[ri * 2 + 1]) / 2;
		return result;
	}

	public static int getRCY(int st, int n)
	{
		int rCY = getRCY(getRSIndex(st, n));
		return rCY;
	}

	public static float getRCYf(int rs)
	{
		float result = (float)(((double)getRYf(rs, 0) + (double)getRYf(rs, 1)) / 2.0);
		return result;
	}

	public static float getRCYf(int st, int n)
	{
		float rCYf = getRCYf(getRSIndex(st, n));
		return rCYf;
	}

	public static int getRCX(int ri)
	{
		int result = (m_ax[ri * 2] + m_ax[ri * 2 + 1]) / 2;
		return result;
	}

	public static int getRCX(int st, int n)
	{
		int rCX = getRCX(getRSIndex(st, n));
		return rCX;
	}

	public static float getRCXf(int rs)
	{
		float result = (float)(((double)getRXf(rs, 0) + (double)getRXf(rs, 1)) / 2.0);
		return result;
	}

	public static float getRCXf(int st, int n)
	{
		float rCXf = getRCXf(getRSIndex(st, n));
		return rCXf;
	}

	public static float getRZf(int a)
	{
		float posRZf_um = Rail.getPosRZf_um(m_ari[a], m_arp[a]);
		return posRZf_um;
	}

	public static float getRZf(int rs, int i)
	{
		int num = rs * 2 + i;
		// The position is truncated to whole units by um2cm. An end on an invalid rail yields 0
		// instead of a rail lookup.
		int num2 = um2cm(m_arp[num]);
		int num3 = m_ari[num];
		float result;
		if (Rail.isValid(num3) == 0)
		{
			result = 0f;
		}
		else
		{
			result = Rail.getPosRZf(num3, num2);
		}

		return result;
	}

	public static float getRYf(int rs, int i)
	{
		int num = rs * 2 + i;
		int num2 = um2cm(m_arp[num]);
		int num3 = m_ari[num];
		float result;
		if (Rail.isValid(num3) == 0)
		{
			result = 0f;
		}
		else
		{
			result = Rail.getPosRYf(num3, num2);
		}

		return result;
	}

	public static float getRXf(int rs, int i)
	{
		int num = rs * 2 + i;
		int num2 = um2cm(m_arp[num]);
		int num3 = m_ari[num];
		float result;
		if (Rail.isValid(num3) == 0)
		{
			result = 0f;
		}
		else
		{
			result = Rail.getPosRXf(num3, num2);
		}

		return result;
	}

	public static int[] getRCYX(int st, int n)
	{
		int[] array = null;
		array = new int[2];
		array[0] = getRCY(st, n);
		array[1] = getRCX(st, n);
		int[] result = array;
		return result;
	}

	public static long getRCYXq(int st, int n)
	{
		long result = TUJLib.toLong(getRCY(st, n), getRCX(st, n));
		return result;
	}

	public static float[] getRCYXf(int st, int n)
	{
		float[] array = null;
		array = new float[2];
		array[0] = getRCYf(st, n);
		array[1] = getRCXf(st, n);
		float[] result = array;
		return result;
	}

	public static int getRZ(int st, int p)
	{
		// These integer getters return cached values, so they are only as current as the last
		// renewRZYX.
		int result = m_az[getIndex(st, p)];
		return result;
	}

	public static int getRY(int st, int p)
	{
		int result = m_ay[getIndex(st, p)];
		return result;
	}

	public static int getRX(int st, int p)
	{
		int result = m_ax[getIndex(st, p)];
		return result;
	}

	public static int getRI(int st, int p)
	{
		int result = m_ari[getIndex(st, p)];
		return result;
	}

	public static int getRP(int st, int p)
	{
		int result = m_arp[getIndex(st, p)];
		return result;
	}

	public static int getVY(int ri)
	{
		// Rear minus front of the cached coordinates, which gives the car's direction vector used
		// by setAS4R_main.
		int result = m_ay[ri * 2 + 1] - m_ay[ri * 2];
		return result;
	}

	public static int getVX(int ri)
	{
		int result = m_ax[ri * 2 + 1] - m_ax[ri * 2];
		return result;
	}

	public static int[] getRYX(int st, int p)
	{
		int[] posRYX = Rail.getPosRYX(getRailIndex(st, p), um2cm(getRailPos(st, p)));
		return posRYX;
	}

	public static float[] getRYXf(int st, int p)
	{
		float[] posRYXf = Rail.getPosRYXf(getRailIndex(st, p), um2cmf(getRailPos(st, p)));
		return posRYXf;
	}

	public static int getRailIndex(int st, int p)
	{
		int result = m_ari[getIndex(st, p)];
		return result;
	}

	public static int getRailPos(int st, int p)
	{
		int result = m_arp[getIndex(st, p)];
		return result;
	}

	/// <summary>
	/// Follows tail-ward links n times with no bounds check.
	/// </summary>
	public static int getRSIndex(int st, int n)
	{
		for (int num = 0; num < n; num++)
		{
			st = m_ac[st * 2 + 1];
		}

		int result = st;
		return result;
	}

	public static int getPassageMonth(int rs, int ym)
	{
		// For example, ym 120 with a stored value of 100 gives 20.
		int result = ym - m_gym[rs];
		return result;
	}

	public static int getValue(int pr, int rs, int ym)
	{
		int assets = Sub.getAssets(pr, 13, getPassageMonth(rs, ym));
		return assets;
	}

	public static int getValueAll(int pr, int st, int ym)
	{
		int num = 0;
		for (int num2 = st; num2 != -1; num2 = m_ac[num2 * 2 + 1])
		{
			num += getValue(pr, num2, ym);
		}

		int result = num;
		return result;
	}

	public static int[] getVectorYX(int st, int n)
	{
		int[] result = TUJLib.subVector(getRYX(st, n * 2), getRYX(st, n * 2 + 1));
		return result;
	}

	public static float[] getVectorYXf(int st, int n)
	{
		float[] result = TUJLib.subVector(getRYXf(st, n * 2), getRYXf(st, n * 2 + 1));
		return result;
	}

	/// <summary>
	/// Returns 0 when any two consecutive vertices, including the fourth and the first, coincide.
	/// An erased outline of all -1 therefore counts as absent.
	/// </summary>
	public static byte isAS4(int n)
	{
		if (m_as4[n * 8] == m_as4[n * 8 + 2] && m_as4[n * 8 + 1] == m_as4[n * 8 + 3])
		{
			return 0;
		}

		if (m_as4[n * 8 + 2] == m_as4[n * 8 + 4] && m_as4[n * 8 + 3] == m_as4[n * 8 + 5])
		{
			return 0;
		}

		if (m_as4[n * 8 + 4] == m_as4[n * 8 + 6] && m_as4[n * 8 + 5] == m_as4[n * 8 + 7])
		{
			return 0;
		}

		if (m_as4[n * 8 + 6] == m_as4[n * 8] && m_as4[n * 8 + 7] == m_as4[n * 8 + 1])
		{
			return 0;
		}

		return 1;
	}

	public static byte isElevated(int rs)
	{
		int num = rs * 2;
		byte result;
		// Elevated if either end's cached z is above the map height at that end's cached y,x.
		if (!((float)m_az[num] > Map.getZ_RYX(m_ay[num], m_ax[num])) && !((float)m_az[num + 1] > Map.getZ_RYX(m_ay[num + 1], m_ax[num + 1])))
		{
			result = 0;
		}
		else
		{
			result = 1;
		}

		return result;
	}

	public static byte isElevated_st(int st)
	{
		for (int num = st; num != -1; num = m_ac[num * 2 + 1])
		{
			if (isElevated(num) != 0)
			{
				return 1;
			}
		}

		return 0;
	}

	public static byte isValid(int n)
	{
		if (n < 0 || n >= size())
		{
			return 0;
		}

		if (m_ac[n * 2] == -2)
		{
			return 0;
		}

		return 1;
	}

	/// <summary>
	/// Moves car st's front end onto rail rb, adding rb's length to its position, and tests block
	/// ownership with bs=0, which only checks. On conflict the old rail and position are restored
	/// and 0 is returned. On success the train's blocks are released and claimed again.
	/// </summary>
	public static byte moveRail(int ti, int st, int rb)
	{
		int num = m_ari[st * 2];
		int num2 = m_arp[st * 2];
		m_ari[st * 2] = rb;
		m_arp[st * 2] += Rail.length_um(rb & Rail.MASK);
		byte result;
		if (setHeisoku(ti, st, 0) == 0)
		{
			m_ari[st * 2] = num;
			m_arp[st * 2] = num2;
			result = 0;
		}
		else
		{
			Heisoku.delTrain(ti);
			setHeisoku(ti, st, 1);
			result = 1;
		}

		return result;
	}

	/// <summary>
	/// Only marks the slots free. The arrays keep their size and add reuses the slots.
	/// </summary>
	public static void remove(int st)
	{
		for (int num = st; num != -1; num = m_ac[num * 2 + 1])
		{
			remove_rs(num);
		}
	}

	public static void remove_rs(int rs)
	{
		m_ac[rs * 2] = -2;
	}

	public static int getSI(int n)
	{
		int result;
		if (isValid(n) == 0)
		{
			result = -1;
		}
		else
		{
			// Follows head-ward links until one is negative, which gives the head car.
			while (m_ac[n * 2] >= 0)
			{
				n = m_ac[n * 2];
			}

			result = n;
		}

		return result;
	}

	/// <summary>
	/// Stops at the first car whose blocks another train holds. Cars before it have already been
	/// claimed when bs is nonzero.
	/// </summary>
	public static byte setHeisoku(int ti, int st, byte bs)
	{
		for (int num = st; num != -1; num = m_ac[num * 2 + 1])
		{
			if (setHeisoku_rs(ti, num, bs) == 0)
			{
				return 0;
			}
		}

		return 1;
	}

	public static byte setHeisoku_rs(int ti, int rs, byte bs)
	{
		// Maps each end's rail, with the direction bit masked off, to its block through
		// Rail.m_iHS. A block is free when it holds -1 or already belongs to ti.
		int num = Rail.m_iHS[m_ari[rs * 2] & Rail.MASK];
		int num2 = Rail.m_iHS[m_ari[rs * 2 + 1] & Rail.MASK];
		byte result;
		if (Heisoku.m_ti[num] != -1 && Heisoku.m_ti[num] != ti)
		{
			result = 0;
		}
		else if (Heisoku.m_ti[num2] != -1 && Heisoku.m_ti[num2] != ti)
		{
			result = 0;
		}
		else
		{
			if (bs != 0)
			{
				Heisoku.m_ti[num] = (short)ti;
				Heisoku.m_ti[num2] = (short)ti;
				Heisoku.renewSignal(num);
				Heisoku.renewSignal(num2);
			}

			result = 1;
		}

		return result;
	}

	/// <summary>
	/// Returns 0 at the first end on an invalid rail, leaving earlier cars refreshed.
	/// </summary>
	public static byte renewRZYX(int st)
	{
		for (int num = st; num != -1; num = m_ac[num * 2 + 1])
		{
			if (renewRZYX_rs(num) == 0)
			{
				return 0;
			}
		}

		return 1;
	}

	public static byte renewRZYX_rs(int rs)
	{
		for (int i = 0; i < 2; i++)
		{
			int n = rs * 2 + i;
			int num = um2cm(m_arp[n]);
			int num2 = m_ari[n];
			if (Rail.isValid(num2) == 0)
			{
				return 0;
			}

			m_az[n] = Rail.getPosRZ(num2, num);
			m_ay[n] = Rail.getPosRY(num2, num);
			m_ax[n] = Rail.getPosRX(num2, num);
		}

		return 1;
	}

	public static float[] getRZYXf(int st, int p)
	{
		int index = getIndex(st, p);
		float[] posRZYXf_um = Rail.getPosRZYXf_um(m_ari[index], m_arp[index]);
		return posRZYXf_um;
	}

	/// <summary>
	/// A negative head front is first advanced by that negative amount, which raises every position
	/// by its size. The car order is then reversed, and each end gets the opposite direction and
	/// swaps front with rear. Returns the new head, which was the old tail.
	/// </summary>
	public static int reverse(int st, int ti, int len)
	{
		if (m_arp[st * 2] < 0)
		{
			advance(m_arp[st * 2], ti, toEnd(st), len);
		}

		int[] allRS = getAllRS(st);
		st = setAllRS_r(allRS);
		for (int num = st; num != -1; num = m_ac[num * 2 + 1])
		{
			reverse_main(num * 2);
			reverse_main(num * 2 + 1);
			reverseRIRP(num);
		}

		int result = st;
		return result;
	}

	public static void reverse_main(int a)
	{
		m_ari[a] ^= Rail.DIR;
		// The position is measured from the other end of the rail. For example, length 1,000,000
		// and position 300,000 become 700,000.
		m_arp[a] = Rail.length_um(m_ari[a] & Rail.MASK) - m_arp[a];
	}

	public static void reverseRIRP(int rs)
	{
		rs *= 2;
		int num = m_ari[rs];
		m_ari[rs] = m_ari[rs + 1];
		m_ari[rs + 1] = num;
		int num2 = m_arp[rs];
		m_arp[rs] = m_arp[rs + 1];
		m_arp[rs + 1] = num2;
	}

	public static byte isPolygonInRectangle_myx(int i, int my, int mx)
	{
		byte result = isPolygonInRectangle_yx(i, my * Sub.m_iMS, mx * Sub.m_iMS, (my + 1) * Sub.m_iMS, (mx + 1) * Sub.m_iMS);
		return result;
	}

	public static byte isPolygonInRectangle_yx(int i, int rfy, int rfx, int rty, int rtx)
	{
		byte result = TUJLib.isPolygonInRectangle_yx(m_as4, i * 8, 4, rfy, rfx, rty, rtx);
		return result;
	}

	/// <summary>
	/// If m_as4 is missing or too short it is grown and an empty result is returned without
	/// searching. Otherwise it lists valid cars with an outline inside map cell (my,mx), whose
	/// sides are Sub.m_iMS, in descending slot order.
	/// </summary>
	public static int[] searchIndex_myx(int my, int mx)
	{
		int[] array = null;
		array = new int[0];
		if (m_as4 == null || m_as4.Length < size() * 8)
		{
			m_as4 = TUJLib.arrayresize(m_as4, size() * 8);
		}
		else
		{
			for (int num = size() - 1; num >= 0; num--)
			{
				if (isValid(num) == 0 || isAS4(num) == 0)
				{
					continue;
				}

				if (isPolygonInRectangle_myx(num, my, mx) != 0)
				{
					array = TUJLib.arrayadd(array, num);
				}
			}
		}

		int[] result = array;
		return result;
	}

	/// <summary>
	/// Same growth rule as searchIndex_myx, but it tests whether point (sy,sx) lies inside each
	/// outline and lists matches in ascending order.
	/// </summary>
	public static int[] searchIndex_syx(int sy, int sx)
	{
		int[] array = null;
		array = new int[0];
		if (m_as4 == null || m_as4.Length < size() * 8)
		{
			m_as4 = TUJLib.arrayresize(m_as4, size() * 8);
		}
		else
		{
			for (int i = 0; i < size(); i++)
			{
				if (isValid(i) == 0 || isAS4(i) == 0)
				{
					continue;
				}

				if (TUJLib.isPointInPolygon(sy, sx, m_as4, i * 8, 4) != 0)
				{
					array = TUJLib.arrayadd(array, i);
				}
			}
		}

		int[] result = array;
		return result;
	}

	/// <summary>
	/// Relinks the cars in array order: each car's head-side link becomes the previous element, and
	/// that element's tail-side link becomes this car. Returns rsa[0] as the new head.
	/// </summary>
	public static int setAllRS(int[] rsa)
	{
		short num = -1;
		for (int i = 0; i < rsa.Length; i++)
		{
			int num2 = rsa[i] * 2;
			m_ac[num2] = num;
			num = (short)rsa[i];
			if (m_ac[num2] != -1)
			{
				m_ac[m_ac[num2] * 2 + 1] = (short)rsa[i];
				m_ac[num2 + 1] = -1;
			}
		}

		int result = rsa[0];
		return result;
	}

	public static int setAllRS_r(int[] rsa)
	{
		int result = setAllRS(TUJLib.arrayreverse(rsa));
		return result;
	}

	/// <summary>
	/// Erases the outline of every car in the train.
	/// </summary>
	public static void setNonPlacement(int st)
	{
		for (int num = st; num != -1; num = m_ac[num * 2 + 1])
		{
			eraseAS4(num);
		}
	}

	public static int toEnd(int st)
	{
		int num = st;
		while (true)
		{
			st = m_ac[st * 2 + 1];
			if (st < 0)
			{
				break;
			}

			num = st;
		}

		int result = num;
		return result;
	}

	/// <summary>
	/// Integer division truncates toward zero. For example, 207360 gives 2 and -50000 gives 0.
	/// </summary>
	public static int um2cm(int um)
	{
		int result = um / 103680;
		return result;
	}

	public static float um2cmf(int um)
	{
		float result = (float)((float)um / 103680.0);
		return result;
	}

	/// <summary>
	/// New m_ac entries are filled with -2 so that new slots start free. The other arrays grow to
	/// match, with eight m_as4 entries per car.
	/// </summary>
	public static void resize(int i)
	{
		m_ac = TUJLib.arrayresize(m_ac, i * 2, -2);
		m_ari = TUJLib.arrayresize(m_ari, i * 2);
		m_arp = TUJLib.arrayresize(m_arp, i * 2);
		m_gym = TUJLib.arrayresize(m_gym, i);
		m_az = TUJLib.arrayresize(m_az, i * 2);
		m_ay = TUJLib.arrayresize(m_ay, i * 2);
		m_ax = TUJLib.arrayresize(m_ax, i * 2);
		m_as4 = TUJLib.arrayresize(m_as4, i * 8);
	}

	public static void eraseAS4(int ri)
	{
		if (m_as4 == null || m_as4.Length < size() * 8)
		{
			m_as4 = TUJLib.arrayresize(m_as4, size() * 8);
		}

		for (int i = 0; i < 8; i++)
		{
			m_as4[ri * 8 + i] = -1;
		}
	}

	public static void eraseAS4(int st, int n)
	{
		eraseAS4(getRSIndex(st, n));
	}

	public static void eraseAS4R(int st)
	{
		for (int num = st; num != -1; num = m_ac[num * 2 + 1])
		{
			eraseAS4(num);
		}
	}

	public static void setAS4(int ri, int[] syx)
	{
		if (isValid(ri) == 0)
		{
			return;
		}

		if (m_as4 == null || m_as4.Length < size() * 8)
		{
			m_as4 = TUJLib.arrayresize(m_as4, size() * 8);
		}

		for (int i = 0; i < 8; i++)
		{
			m_as4[ri * 8 + i] = syx[i];
		}
	}

	public static void setAS4(int st, int n, int[] syx)
	{
		setAS4(getRSIndex(st, n), syx);
	}

	public static void setAS4R(int rs, int len)
	{
		for (int num = rs; num != -1; num = m_ac[num * 2 + 1])
		{
			setAS4R_main(num, len);
		}
	}

	/// <summary>
	/// Builds the outline from the cached center and rear-minus-front vector, with length len-8 and
	/// the value 28.
	/// </summary>
	public static void setAS4R_main(int ri, int len)
	{
		setAS4(ri, TUJLib.getPolygon_CenterVectorLenD(getRCY(ri), getRCX(ri), getVY(ri), getVX(ri), len - 8, 28));
	}

	public static void setTrain(int rs, int len, int rb, int y, int x)
	{
		// Each car's front is placed at the point's rail position minus (len/2-1) units, and its
		// rear len-2 units further on. The next car starts len units after the front. For example,
		// len 20 at point 500 gives front 491 and rear 509, and the next car starts at 511.
		int num = Rail.getPos_cm_yx(rb, y, x) * 103680 - (len / 2 - 1) * 103680;
		for (int num2 = rs; num2 != -1; num2 = m_ac[num2 * 2 + 1])
		{
			m_ari[num2 * 2] = rb;
			m_ari[num2 * 2 + 1] = rb;
			m_arp[num2 * 2] = num;
			m_arp[num2 * 2 + 1] = num + (len - 2) * 103680;
			num += len * 103680;
		}
	}

	/// <summary>
	/// m_ac must already be allocated, because a null array throws here.
	/// </summary>
	public static int size()
	{
		int result = m_ac.Length / 2;
		return result;
	}
}
