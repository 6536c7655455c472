/*
 * Keeps a pool of traveler groups in the static array obj, where each slot holds a destination, a
 * leg and a step within that leg, a counter and a head count. A negative destination marks a free
 * slot, which getNewIndex reuses before growing the array up to m_max. The counter also records
 * the group's state: zero or more while walking a leg, int.MinValue while waiting at a station,
 * and -1 - ti while riding train ti. advance moves walkers along their route and queues them at a
 * station when a train leg begins. takeTrain and trainGetOff then move groups between Station
 * waiting lists and Train passenger counts, and renewStationWaitingRide and renewTrainPassenger
 * rebuild those lists from the pool.
 */
using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
// begin file

class Traveler : JObject {

	/// <summary>
	/// Slot pool indexed by traveler number; slots past a resize are null until a caller stores a
	/// Traveler there.
	/// </summary>
	public static Traveler[] obj;
	/// <summary>
	/// Upper bound on the pool length, checked by getNewIndex and isMax.
	/// </summary>
	public static int m_max;
	public static int m_timesc;
	/// <summary>
	/// Destination index; any negative value means the slot is free, and a merged group also keeps
	/// the other group's destination in the low 15 bits.
	/// </summary>
	public short m_swDI;
	public sbyte m_sbDTI;
	public sbyte m_sbTRI;
	/// <summary>
	/// Walking progress when zero or more, int.MinValue while waiting at a station, -1 - ti while
	/// riding train ti.
	/// </summary>
	public int m_sdwC;
	/// <summary>
	/// Head count of the group, summed into station and train totals.
	/// </summary>
	public short m_swNP;

	/// <summary>
	/// Copies position and state from tr but gives the copy p people, so a group can be split in
	/// two.
	/// </summary>
	public Traveler(Traveler tr, int p) { // true copy
		m_swDI = tr.m_swDI;
		m_sbDTI = tr.m_sbDTI;
		m_sbTRI = tr.m_sbTRI;
		m_sdwC = tr.m_sdwC;
		m_swNP = (short)p;
	}

	// add traveler
	public Traveler(int di, int c, int np) { // constructor
		m_swDI = (short)di; // destination
		m_sdwC = c; // value
		m_swNP = (short)np; // number
	}

	public Traveler() { // constructor (empty)
	}

	/// <summary>
	/// Returns the new slot index, -1 for a negative destination, or -2 when the pool is at m_max
	/// with no free slot; ft becomes the starting counter.
	/// </summary>
	public static int add(int di, int ft, int np) { // add destination // return: traveler
		int r;
		int i;

		if (di < 0) {
			r = -1;
		} else {
			i = getNewIndex();
			if (i < 0) {
				r = -2;
			} else {
				obj[i] = new Traveler(di, ft, np);
				r = i;
			}
		}
		return r;
	}

	// getter
	public static int count() {
		int r;
		int i;
		int n;

		n = 0;
		for (i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0) {
				continue;
			}
			n++;
		}

		r = n;
		return r;
	}

	/// <summary>
	/// Static form of getMerge for slot i.
	/// </summary>
	public static int getMerge(int i) {
		int merge;

		merge = obj[i].getMerge();

		return merge;
	}

	/// <summary>
	/// For a group marked by integrateWaitingRide, returns the low 15 bits of the negative
	/// destination, e.g. -32763 &amp; 0x7fff = 5; a group that is still live gives -1.
	/// </summary>
	public int getMerge() { // return: traveler
		int r;

		if (m_swDI >= 0) {
			r = -1;
		} else {
			r = m_swDI & 0x7fff;
		}
		return r;
	}

	/// <summary>
	/// Reuses the lowest free slot first; otherwise grows the array by exactly one, leaving that
	/// slot null, so the caller must fill it at once or later loops will read null.
	/// </summary>
	public static int getNewIndex() {
		int r;
		int i;

		for (i = 0; i < size(); i++) {
			if (obj[i].isValid() == 0) {
				return i;
			}
		}
		if (i >= m_max) {
			r = -1;
		} else {
			resize(i + 1);
			r = i;
		}

		return r;
	}

	/// <summary>
	/// Walkers gain ac on their counter and pass each route step whose scheduled time it covers; a
	/// group whose current leg is a train is either merged into a group already waiting or queued
	/// at its first route station.
	/// </summary>
	public static void advance(int ac) { // do not run setter after this function called.
		int i;
		int n;

		for (i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0) {
				continue;
			}
			if (Destination.isTrain(obj[i].m_swDI, obj[i].m_sbDTI) != 0) {
				if (obj[i].m_sdwC >= 0) {
					// A merged group now has a negative destination, so it is not queued.
					if (obj[i].integrateWaitingRide() != 0) {
						continue;
					}
					n = obj[i].getRouteStation();
					Station.addWaitingRide(n, i);
					// Marks the group as waiting, so takeTrain can find it.
					obj[i].m_sdwC = int.MinValue;
				}
				continue;
			}
			obj[i].m_sdwC += ac;
			// Leftover time carries over, e.g. counter 25 over steps of 10 and 10 passes two steps
			// and leaves 5.
			while (obj[i].isLeave() != 0) { // while do for real time without lag
				n = Destination.getScheduledSpeedRoute(obj[i].m_swDI, obj[i].m_sbDTI, obj[i].m_sbTRI);
				if (obj[i].m_sdwC < n) {
					break;
				}
				obj[i].m_sdwC -= n;
				obj[i].m_sbTRI++;
				if (Destination.isEndRoute(obj[i].m_swDI, obj[i].m_sbDTI, obj[i].m_sbTRI) != 0) {
					obj[i].m_sbTRI = 0;
					obj[i].m_sbDTI++;
					if (Destination.isEndTransfer(obj[i].m_swDI, obj[i].m_sbDTI) != 0) {
						// Every leg is done, so the slot is freed.
						obj[i].m_swDI = -1;
					} else {
						// Stepping i back up (the loop counts down) reprocesses the same traveler on
						// the next pass, so a new train leg starts waiting in this same call.
						i++;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns the clone's slot or -1 when the pool is full; the original keeps its own head count.
	/// </summary>
	public int createClone(int p) { // create clone (true copy) // return: traveler
		int r;
		int i;

		i = getNewIndex();
		if (i < 0) {
			r = -1;
		} else {
			obj[i] = new Traveler(this, p);
			r = i;
		}

		return r;
	}

	public float getAngle() {
		float angle;

		angle = Destination.getAngle(m_swDI, m_sbDTI, m_sbTRI);

		return angle;
	}

	public int getAngleZ() {
		int angle;

		angle = 0; // temporary

		return angle;
	}

	/// <summary>
	/// Collects slots on a train leg whose counter shows them riding train ti.
	/// </summary>
	public static int[] getTakeTrainList(int ti) {
		int i;
		int[] r = null;

		r = new int[0];
		for (i = 0; i < size(); i++) {
			if (Destination.isTrain(obj[i].m_swDI, obj[i].m_sbDTI) == 0) {
				continue;
			}
			if (obj[i].m_sdwC == -1 - ti) {
				r = TUJLib.arrayadd(r, i);
			}
		}

		return r;
	}

	/// <summary>
	/// Uses the group's current step, masked to the low 14 bits used as a station index.
	/// </summary>
	public static int getRouteStation(int i) {
		int si;

		si = obj[i].getRoute(obj[i].m_sbTRI) & 0x3fff;

		return si;
	}

	public int getRouteStation() {
		int si;

		si = getRoute(0) & 0x3fff; // the top route is the station itself

		return si;
	}

	public int getStationIndex(int tri) {
		int si;

		si = Transfer.getRI(getTransferIndex(), tri) - 0x4000;

		return si;
	}

	public int getStationIndexEnd() {
		int si;

		si = Transfer.getRIEnd(getTransferIndex()) - 0x4000;

		return si;
	}

	public J_String getStationName(int tri) {
		J_String r;

		r = Station.getName(getStationIndex(tri));

		return r;
	}

	public J_String getStationNameEnd() {
		J_String r;

		r = Station.getName(getStationIndexEnd());

		return r;
	}

	public int getTypeStart() {
		int r;

		r = Destination.getTypeStart(m_swDI);

		return r;
	}

	public int getTypeEnd() {
		int r;

		r = Destination.getTypeEnd(m_swDI);

		return r;
	}

	/// <summary>
	/// True only for a live group that is waiting and whose current route station is si.
	/// </summary>
	public static byte isStation(int i, int si) { // is the traveler on the station
		byte r;

		if (isValid(i) != 0 && isWait(i) != 0 && si == getRouteStation(i)) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}

	// return station[n] = n0,pops[n0], n1,pops[n1], n2,pops[n2], ... (only for pops[n] != 0)
	public static int[] getStationWaitingList(int si) {
		int i;
		int n;
		int[] pops;
		int[] r = null;

		r = null;

		// One total per station; the loop adds up head counts by each group's final route station.
		pops = new int[Station.size()];
		for (i = size() - 1; i >= 0; i--) {
			if (isStation(i, si) != 0) {
				pops[obj[i].getRouteEnd() & 0x3fff] += obj[i].m_swNP;
			}
		}
		r = new int[Station.size() * 2];
		n = 0;
		for (i = 0; i < Station.size(); i++) {
			if (pops[i] > 0) {
				r[n++] = i;
				r[n++] = pops[i];
			}
		}
		// Trims to the filled pairs; for 3 and 4 people bound for station 5 and 1 bound for
		// station 2, the result is [2,1,5,7] before the sort.
		r = TUJLib.arrayresize(r, n);

		return TUJLib.sortAry(r, 2, 1, 1);
	}

	public static void init() {
		resize(0);
		Station.clearWaitingRide();
		Train.clearPassenger();
	}

	/// <summary>
	/// Merges this group into another live group waiting at the same destination, leg and step by
	/// adding its head count there, then makes this one free with a negative destination that
	/// getMerge can still read; returns 1 on merge.
	/// </summary>
	public byte integrateWaitingRide() {
		int i;
		byte r;

		r = 0;
		for (i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0) {
				continue;
			}
			if (obj[i] == this) {
				continue;
			}
			if (obj[i].m_sdwC != int.MinValue) {
				continue;
			}
			if (obj[i].m_swDI != m_swDI) {
				continue;
			}
			if (obj[i].m_sbDTI != m_sbDTI) {
				continue;
			}
			if (obj[i].m_sbTRI != m_sbTRI) {
				continue;
			}
			obj[i].m_swNP += m_swNP;
			// For destination 5 this stores -32763, which is negative, so isValid sees a free
			// slot.
			m_swDI = (short)(obj[i].m_swDI | -0x8000);
			r = 1;
			break;
		}

		return r;
	}

	/// <summary>
	/// Compares only the array length with m_max; free slots inside the array are not counted.
	/// </summary>
	public static byte isMax() {
		byte r;

		if (size() == m_max) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}

	/// <summary>
	/// Same test as isStart: a live group that is walking.
	/// </summary>
	public byte isLeave() {
		byte r;

		if (m_swDI >= 0 && m_sdwC >= 0) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}

	/// <summary>
	/// True for a live group that is waiting or riding.
	/// </summary>
	public byte isPrepare() {
		byte r;

		if (m_swDI >= 0 && m_sdwC < 0) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}

	public byte isTrain() {
		byte r;

		r = Destination.isTrain(m_swDI, m_sbDTI);

		return r;
	}

	/// <summary>
	/// Clears every station list and re-queues each live waiting group at its current route
	/// station.
	/// </summary>
	public static void renewStationWaitingRide() {
		int i;

		Station.clearWaitingRide();
		for (i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() != 0 && obj[i].m_sdwC == int.MinValue) {
				Station.addWaitingRide(obj[i].getRoute(obj[i].m_sbTRI) & 0x3fff, i);
			}
		}
	}

	public static void renewTrainPassenger() {
		int i, ti;

		Train.clearPassenger();
		for (i = size() - 1; i >= 0; i--) {
			// Waiting groups give -int.MinValue - 1, which in an unchecked context wraps to
			// int.MaxValue, and walkers give a negative value, so the range test below keeps
			// riders only; a counter of -3 gives train 2.
			ti = -obj[i].m_sdwC - 1;
			if (obj[i].isValid() != 0 && ti >= 0 && ti < Train.size()) {
				Train.addPassenger(ti, obj[i].m_swNP);
			}
		}
	}

	/// <summary>
	/// Boards waiting groups at the train's station whose next route station is served first by
	/// train ti; returns the total boarded and, for groups on their first step, the split by
	/// whether the start type is a house.
	/// </summary>
	public static int[] takeTrain(int ti) {
		int i, p, c;
		int[] r = null;
		int fi;
		int nsi;
		int n;

		r = new int[3]; // r[0] = total, r[1] = from house, r[2] = others
		fi = Form.m_st[Train.m_NF[ti]];
		for (i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0) {
				continue;
			}
			if (obj[i].m_sdwC != int.MinValue) {
				continue;
			}
			c = obj[i].getRoute(obj[i].m_sbTRI) & 0x3fff;
			if (c != fi) {
				continue;
			}
			nsi = obj[i].getRoute(obj[i].m_sbTRI + 1) & 0x3fff;
			if (Train.searchFirstArrive(c, nsi) != ti) {
				continue;
			}

			// The returned count is how many were taken: 0 means the train is full, and a smaller
			// count splits the group.
			p = Train.addPassenger(ti, obj[i].m_swNP);
			if (p == 0) {
				break;
			}
			if (p != obj[i].m_swNP) {
				// For 10 waiting and 6 accepted, the clone takes the 4 left behind and stays
				// queued at this station.
				n = obj[i].createClone(obj[i].m_swNP - p);
				if (n < 0) {
					// No slot for the remainder, so the 6 just added are taken back off the train
					// and boarding stops.
					Train.m_iPassenger[ti] -= p;
					break;
				}
				obj[i].m_swNP = (short)p;
				Station.addWaitingRide(c, n);
			}
			Station.delWaitingRide(c, i);
			r[0] += obj[i].m_swNP;
			if (obj[i].m_sbTRI == 0) {
				if (Map.isHouse(obj[i].getTypeStart()) != 0) {
					r[1] += obj[i].m_swNP;
				} else {
					r[2] += obj[i].m_swNP;
				}
			}
			// Marks the group as riding ti and moves it to the station it is heading for, which
			// trainGetOff compares with the train's station.
			obj[i].m_sdwC = -1 - ti;
			obj[i].m_sbTRI++;
		}

		return r;
	}

	/// <summary>
	/// Unloads riders of ti whose current route station is the train's station; returns the total
	/// and, for groups whose leg ends here, the split by whether the end type is a house.
	/// </summary>
	public static int[] trainGetOff(int ti) {
		int i;
		int[] r = null;
		int fi, c;

		r = new int[3]; // r[0] = total, r[1] = to house, r[2] = others
		fi = Form.m_st[Train.m_NF[ti]];
		for (i = 0; i < size(); i++) {
			if (obj[i].isValid() == 0) {
				continue;
			}
			if (obj[i].m_sdwC != -1 - ti) {
				continue;
			}
			c = obj[i].getRoute(obj[i].m_sbTRI) & 0x3fff;
			if (c != fi) {
				continue;
			}
			r[0] += obj[i].m_swNP;
			Train.addPassenger(ti, -obj[i].m_swNP);
			if (Destination.isEndRoute(obj[i].m_swDI, obj[i].m_sbDTI, obj[i].m_sbTRI + 1) == 0) {
				// More stations remain on this leg, so the group waits here for another train.
				Station.addWaitingRide(c, i);
				obj[i].m_sdwC = int.MinValue;
				continue;
			}
			if (Map.isHouse(obj[i].getTypeEnd()) != 0) {
				r[1] += obj[i].m_swNP;
			} else {
				r[2] += obj[i].m_swNP;
			}
			// Leg finished: the next leg starts from step 0 with counter 0, and the next advance
			// call handles it.
			obj[i].m_sbTRI = 0;
			obj[i].m_sbDTI++;
			obj[i].m_sdwC = 0;
		}

		return r;
	}

	public static int[] getPassengerList(int ti) {
		int i;
		int[] r = null;

		r = new int[0];
		for (i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0) {
				continue;
			}
			if (ti == -1 - obj[i].m_sdwC) {
				r = TUJLib.arrayadd(r, i);
			}
		}

		return r;
	}

	/// <summary>
	/// Groups the riders of ti into pairs of final station and head count, adding to a pair that
	/// already exists, then sorts the pairs with the library helper.
	/// </summary>
	public static int[] getPassengerListSort(int ti) {
		int[] pasl;
		int i;
		int n, idx;
		int[] r = null;

		pasl = null;
		r = getPassengerList(ti);
		pasl = new int[0];
		for (i = r.Length - 1; i >= 0; i--) {
			idx = r[i];
			n = obj[idx].getStationIndexEnd();
			n = TUJLib.searchIndexColumn(pasl, 2, 0, n);
			if (n < 0) { // no exist
				pasl = TUJLib.arrayadd(pasl, obj[idx].getStationIndexEnd(), obj[idx].m_swNP);
				continue;
			}
			pasl[n * 2 + 1] += obj[idx].m_swNP;
		}

		return TUJLib.sortAry(pasl, 2, 1, 1);
	}

	public int getRoute(int tri) { // getRoute
		int route;

		route = Destination.getRoute(m_swDI, m_sbDTI, tri);

		return route;
	}

	public int getRouteEnd() { // getRoute_End
		int route;

		route = Destination.getRouteEnd(m_swDI, m_sbDTI);

		return route;
	}

	// getter/setter
	public int getTransferIndex() {
		int ti;

		ti = Destination.getTI(m_swDI, m_sbDTI);

		return ti;
	}

	public int getTransferEnd() {
		int teti;

		teti = Destination.getTIEnd(m_swDI);

		return teti;
	}

	// getter/setter
	public static int[] getRYX(int i) {
		int[] ryx;

		if (isValid(i) == 0) {
			ryx = null;
		} else {
			ryx = obj[i].getRYX();
		}

		return ryx;
	}

	/// <summary>
	/// Riders take the train's position; others take the position from their destination, step and
	/// counter, and a group waiting on a train leg falls back to its station's position; null means
	/// there is none.
	/// </summary>
	public int[] getRYX() {
		int[] ryx;
		int[] ryxc = null;

		ryxc = null;
		if (m_swDI < 0) {
			ryx = null;
		} else if (m_sdwC < 0 && m_sdwC != int.MinValue && Destination.isTrain(m_swDI, m_sbDTI) != 0) {
			ryx = Train.getRCYX(-m_sdwC - 1, 0);
		} else {
			ryxc = Destination.getRYX(m_swDI, m_sbDTI, m_sbTRI, m_sdwC);
			if (ryxc != null) {
				ryx = ryxc;
			} else if (Destination.isTrain(m_swDI, m_sbDTI) != 0) {
				ryx = Station.getRYX(getRouteStation());
			} else {
				ryx = null;
			}
		}

		return ryx;
	}
	// getter/setter
	public long getRYXq() {
		long ryx;

		if(m_swDI < 0) {
			ryx = -1;
		} else if(m_sdwC < 0 && m_sdwC != int.MinValue && Destination.isTrain(m_swDI, m_sbDTI) != 0) {
			ryx = Train.getRCYXq(-m_sdwC - 1, 0);
		} else {
			ryx = Destination.getRYXq(m_swDI, m_sbDTI, m_sbTRI, m_sdwC);
			if(ryx >= 0) {
			} else if(Destination.isTrain(m_swDI, m_sbDTI) != 0) {
				ryx = Station.getRYXq(getRouteStation());
			} else {
				ryx = -1;
			}
		}

		return ryx;
	}

	/// <summary>
	/// Unlike getRYX and getRYXq, does not check for a negative destination first.
	/// </summary>
	public float[] getRYXf() {
		float[] ryxf;

		if (m_sdwC < 0 && m_sdwC != int.MinValue && Destination.isTrain(m_swDI, m_sbDTI) != 0) {
			ryxf = Train.getRCYXf(-m_sdwC - 1, 0);
		} else {
			ryxf = Destination.getRYXf(m_swDI, m_sbDTI, m_sbTRI, m_sdwC);
		}

		return ryxf;
	}

	public byte isStart() {
		byte r;

		if (m_swDI >= 0 && m_sdwC >= 0) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}

	public byte isUseDestination(int[] da) { // is the destimation using
		int n;
		byte r;

		r = 0;
		for (n = da.Length - 1; n >= 0; n--) {
			if (m_swDI == da[n]) {
				r = 1;
				break;
			}
		}

		return r;
	}

	/// <summary>
	/// True if any live group has destination di.
	/// </summary>
	public static byte isUseDestination(int di) { // is the destimation using
		int i;
		byte r;

		r = 0;
		for (i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0) {
				continue;
			}
			if (obj[i].m_swDI == di) {
				r = 1;
				break;
			}
		}

		return r;
	}

	public static byte isValid(int i) {
		byte r;

		if (i >= 0 && i < size() && obj[i].m_swDI >= 0) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}

	public byte isValid() {
		byte r;

		if (m_swDI >= 0) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}

	public static byte isWait(int i) {
		byte r;

		if (obj[i].m_sdwC == int.MinValue) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}

	/// <summary>
	/// Frees the slot; getNewIndex can reuse it.
	/// </summary>
	public void remove() {
		m_swDI = -1;
	}

	public static void remove_Destination(int[] da) {
		int i;

		for (i = size() - 1; i >= 0; i--) {
			if (obj[i].isUseDestination(da) != 0) {
				obj[i].remove();
			}
		}
	}

	/// <summary>
	/// Removes the station's transfers and their destinations and frees the groups using those
	/// destinations, then rebuilds train and station totals so the freed groups are no longer
	/// counted.
	/// </summary>
	public static void remove_Station(int si) {
		int[] da;

		da = Destination.remove_Transfer(Transfer.remove_Station(si));

		remove_Destination(da);

		renewTrainPassenger();
		renewStationWaitingRide();
	}

	/// <summary>
	/// Keeps the first min(n, old length) entries; any new slots are null, and resize(0) empties
	/// the pool.
	/// </summary>
	public static void resize(int n) {
		Traveler[] t = null;

		t = new Traveler[n];
		if (n > 0 && obj != null) {
			JSystem.arraycopy(obj, 0, t, 0, n < obj.Length ? n : obj.Length);
		}
		obj = t;
	}

	// getter
	public static int[] searchIndex(int y, int x, int s) {
		int i;
		int[] ryx;
		int[] r = null;

		r = null;
		r = new int[0];
		for (i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0) {
				continue;
			}
			if (obj[i].isStart() == 0) {
				continue;
			}
			ryx = obj[i].getRYX();
			if (ryx == null) {
				continue;
			}
			if (ryx[0] >= y - s && ryx[0] <= y + s && ryx[1] >= x - s && ryx[1] <= x + s) {
				r = TUJLib.arrayadd(r, i);
			}
		}

		return r;
	}

	/// <summary>
	/// Highest slot waiting at station si whose final route station is di, or -1.
	/// </summary>
	public static int searchIndex_st(int si, int di) {
		int i;
		int r;

		r = -1;
		for (i = size() - 1; i >= 0; i--) {
			if (isStation(i, si) != 0 && (obj[i].getRouteEnd() & 0x3fff) == di) {
				r = i;
				break;
			}
		}

		return r;
	}

	/// <summary>
	/// Frees every group riding ti, then takes the train itself off the track.
	/// </summary>
	public static void setTrainNonPlacement(int ti) {
		int i;

		for (i = 0; i < size(); i++) {
			if (obj[i].isValid() == 0) {
				continue;
			}
			if (obj[i].m_sdwC != -1 - ti) {
				continue;
			}
			obj[i].m_swDI = -1;
		}
		Train.setNonPlacement(ti);
	}

	public static void setTrainNonPlacement_RZYX(int rz, int ry, int rx) {
		setTrainNonPlacement_Rail(Rail.getAll_RZYX(rz, ry, rx));
	}

	/// <summary>
	/// Each train whose rail chain touches rail rn is taken off the track along with its riders.
	/// </summary>
	public static void setTrainNonPlacement_Rail(int rn) {
		int i; // train index
		int j; // rails index

		for (i = 0; i < Train.size(); i++) {
			if (Train.isValid(i) == 0) {
				continue;
			}
			// Follows the train's linked chain of links, taking the next link from m_ac, and calls
			// setTrainNonPlacement for each link that touches rail rn.
			for (j = Train.obj[i].m_rs; j != -1; j = Train_rs.m_ac[j * 2 + 1]) {
				if ((Train_rs.m_ari[j * 2] & Rail.MASK) == rn || (Train_rs.m_ari[j * 2 + 1] & Rail.MASK) == rn) {
					setTrainNonPlacement(i);
				}
			}
		}
	}

	/// <summary>
	/// Reads every fifth entry as a rail number, e.g. rn[0] and rn[5] for ten entries.
	/// </summary>
	public static void setTrainNonPlacement_Rail(int[] rn) {
		for (int i = 0; i < rn.Length; i += 5) {
			setTrainNonPlacement_Rail(rn[i]);
		}
	}

	/// <summary>
	/// Array length, including free slots.
	/// </summary>
	public static int size() {
		int r;

		r = obj.Length;

		return r;
	}

	// for import & export
	public static short[] getAry_DI() {
		int i;
		short[] r = null;

		r = new short[obj.Length];
		for (i = 0; i < obj.Length; i++) {
			r[i] = obj[i].m_swDI;
		}

		return r;
	}

	public static sbyte[] getAry_DTI() {
		int i;
		sbyte[] r = null;

		r = new sbyte[obj.Length];
		for (i = 0; i < obj.Length; i++) {
			r[i] = obj[i].m_sbDTI;
		}

		return r;
	}

	public static sbyte[] getAry_TRI() {
		int i;
		sbyte[] r = null;

		r = new sbyte[obj.Length];
		for (i = 0; i < obj.Length; i++) {
			r[i] = obj[i].m_sbTRI;
		}

		return r;
	}

	public static int[] getAry_FT() {
		int i;
		int[] r = null;

		r = new int[obj.Length];
		for (i = 0; i < obj.Length; i++) {
			r[i] = obj[i].m_sdwC;
		}

		return r;
	}

	public static short[] getAry_NP() {
		int i;
		short[] r = null;

		r = new short[obj.Length];
		for (i = 0; i < obj.Length; i++) {
			r[i] = obj[i].m_swNP;
		}

		return r;
	}

	/// <summary>
	/// Must run before the setAry methods, which write into existing objects; they change neither
	/// Station nor Train lists, so the renew methods rebuild those from the pool.
	/// </summary>
	public static void setAry(int size) {
		int i;

		resize(size);
		for (i = 0; i < size; i++) {
			obj[i] = new Traveler();
		}
	}

	public static void setAry_DI(short[] src) {
		int i;

		for (i = 0; i < src.Length; i++) {
			obj[i].m_swDI = src[i];
		}
	}

	public static void setAry_DTI(sbyte[] src) {
		int i;

		for (i = 0; i < src.Length; i++) {
			obj[i].m_sbDTI = src[i];
		}
	}

	public static void setAry_TRI(sbyte[] src) {
		int i;

		for (i = 0; i < src.Length; i++) {
			obj[i].m_sbTRI = src[i];
		}
	}

	public static void setAry_FT(int[] src) {
		int i;

		for (i = 0; i < src.Length; i++) {
			obj[i].m_sdwC = src[i];
		}
	}

	public static void setAry_NP(short[] src) {
		int i;

		for (i = 0; i < src.Length; i++) {
			obj[i].m_swNP = src[i];
		}
	}

};

// end file
