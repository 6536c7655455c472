using System.IO;
using Xunit;
using melbedor;
using jp.ne.paypal.obdenix.mbp.S3;

/// The rules the game's jobs rest on, through the model and base classes as the game uses them.
[Collection("static tables")]
public class ModelTests
{
	// Save records pack sbyte arrays (type 1) and short arrays (type 2) by runs.
	[Fact]
	public void SaveDataPacking()
	{
		Assert.Equal(new sbyte[] { 5, 5, 2 }, TUJLib.compressSB(new sbyte[] { 5, 5, 5, 5 }));
		sbyte[] sb = new sbyte[400];
		for (int i = 0; i < 300; i++) sb[i] = 127;           // a run longer than one count byte, of the count marker itself
		sb[300] = 0; sb[301] = 0; sb[302] = 3; sb[303] = 3; sb[304] = 3;
		Assert.Equal(sb, TUJLib.decompressSB(TUJLib.compressSB(sb)));
		short[] sw = new short[600];
		for (int i = 0; i < sw.Length; i++) sw[i] = (short)(i / 2); // only pairs: each adds a count word
		Assert.Equal(sw, TUJLib.decompressSW(TUJLib.compressSW(sw)));
		sw = new short[40000];
		for (int i = 0; i < sw.Length; i++) sw[i] = 32767;           // a run past one count word
		Assert.Equal(sw, TUJLib.decompressSW(TUJLib.compressSW(sw)));
	}

	// The save table keeps a removed station building or building free through save and load
	// (getSaveAry, then setSaveAry's order), and saving a full train table adds no empty slot.
	[Fact]
	public void SaveTablesKeepFreeSlots()
	{
		StBuild.resize(0);
		StBuild.add(3, 4, 0, 1); StBuild.add(5, 6, 1, 2);
		StBuild.remove(3, 4);
		short[][] s = { StBuild.getAry_st(), StBuild.getAry_my(), StBuild.getAry_mx(), StBuild.getAry_gym() };
		StBuild.setAry(2); StBuild.setAry_st(s[0]); StBuild.setAry_my(s[1]); StBuild.setAry_mx(s[2]); StBuild.setAry_gym(s[3]);
		Assert.Equal(new[] { 0, 1, 5 }, new int[] { StBuild.isValid(0), StBuild.isValid(1), StBuild.obj[1].m_my });
		Map.init(10, 10, 100, 50);
		Building.resize(0); Property.resize(0);
		Building.add(3, 4, 40, 0, -1); Building.add(5, 6, 41, 0, -1);
		Building.remove(3, 4);
		sbyte[] t = Building.getAry_type(), an = Building.getAry_an3();
		short[] my = Building.getAry_my(), mx = Building.getAry_mx();
		Building.setAry(2); Building.setAry_type(t); Building.setAry_my(my); Building.setAry_mx(mx); Building.setAry_an3(an);
		Assert.Equal(new[] { 0, 1, 41 }, new int[] { Building.isValid(0), Building.isValid(1), Building.obj[1].m_type });
		int tp = trainType();
		Train.m_max = 1; Train.resize(0); Train_rs.resize(0);
		Train.add(0, tp, 1, 0);
		Assert.Equal(-1, Train.add(1, tp, 1, 0));
		Assert.Equal(1, Train.getAry_rc().Length);
	}

	// Names and text resources are Shift-JIS bytes counted in characters.
	[Fact]
	public void JStringShiftJisLengths()
	{
		J_String s = new J_String();
		s.op_AdditionAssignment("流山12丁目ｱ");
		Assert.Equal(7, s.length());
		Assert.Equal(11, s.getBytes().Length);
		Assert.Equal("流山12丁目ｱ", s._toString());
		Assert.True(s.charAt(6) < 256);                      // half-width kana is one byte wide
		J_String sub = null;
		s.substring(ref sub, 2, 5);
		Assert.Equal("12丁", sub._toString());
		Assert.Equal(3, s.lastIndexOf('2'));
		J_String line = new J_String();
		line.op_AdditionAssignment("駅\t-3\t4.5");
		J_String[] f = TUJLib.split(line, TUJ.Tab);
		Assert.Equal(3, f.Length);
		Assert.Equal(-3, Integer.parseInt(f[1]));
		Assert.Equal(4.5f, TUJLib.parseFloat(new J_String[] { f[2] })[0]);
	}

	// Text resources: resource:/// is the resource folder; CR/LF lines of tab-separated numbers up
	// to the first empty line. A file read whole: empty, or of a whole number of 64 KB blocks.
	[Fact]
	public void TextResourceLines()
	{
		Directory.CreateDirectory("resource");
		File.WriteAllText("resource/model_test.txt", "1\t2\r\n-3\n4\r\r\n5\r\n");
		try
		{
			J_String fn = new J_String();
			fn.op_Assign("resource:///model_test.txt");
			Assert.Equal(new[] { 1, 2, -3, 4 }, TUJLib.readFileArray(fn));
			File.WriteAllText("resource/model_test.txt", "");
			Assert.Empty(TUJLib.readFileBytes("resource:///model_test.txt"));
			File.WriteAllBytes("resource/model_test.txt", new byte[65536]);
			Assert.Equal(65536, TUJLib.readFileBytes("resource:///model_test.txt").Length);
		}
		finally { File.Delete("resource/model_test.txt"); }
	}

	// Vectors: parallel ones either way are parallel; an axis vector of any length reduces to a
	// unit one, and a zero vector stays zero.
	[Fact]
	public void VectorDirections()
	{
		Assert.Equal(new byte[] { 1, 1, 0 }, new[] { TUJLib.isParallel(new[] { 2, 4 }, new[] { -1, -2 }), TUJLib.isParallel(new[] { 3, 0 }, new[] { 5, 0 }), TUJLib.isParallel(new[] { 1, 2 }, new[] { 2, 1 }) });
		Assert.Equal(2, TUJLib.compareVector(new[] { 5, 0, 0 }, new[] { 3, 0, 0 }));
		Assert.Equal(new[] { 0, 0, 0 }, TUJLib.reduction(new[] { 0, 0, 0 }));
	}

	// Road crossings: links follow the road, round bends too, both ways with twice the distance
	// between the crossings as time; a dead-end spur links nothing; the search takes the quickest.
	[Fact]
	public void CrossingSearch()
	{
		Map.init(10, 10, 16, 100);
		Map.setTyp(new[] { 1,2, 1,3, 2,4, 3,4, 5,4, 6,4, 7,4, 1,0, 2,0, 3,0, 4,0, 5,0, 6,0, 7,0, 8,0, 8,2, 8,3, 0,8 }, 11);
		int[] cross = { 1,1, 1,4, 4,4, 8,1, 8,4, 0,7 };       // A B C D E F
		Map.setTyp(cross, 18);
		Crossing.init(0);
		for (int i = 0; i < cross.Length; i += 2) Crossing.add(cross[i], cross[i + 1]);
		Assert.Equal(new[] { 1, 6, 0 }, new[] { Crossing.getNI(0, 0), Crossing.getNT(0, 0), Crossing.getNI(1, 2) });
		Assert.Equal(new[] { 3, 14, 0 }, new[] { Crossing.getNI(0, 2), Crossing.getNT(0, 2), Crossing.getNI(3, 2) });
		Assert.Equal(-1, Crossing.getNI(5, 0));
		Assert.Null(Crossing.getTimeNeed(5, 2));
		Assert.Equal(new[] { 13, 0, 1, 2 }, Crossing.getTimeNeed(0, 2));
	}

	const int Z = 80, DIR = 0x40000000;

	// An empty flat map with no rails (as a new game starts), for the rail-side tests.
	static void newRailMap()
	{
		Sub.s_sbDiaUnit = 30;
		Sub.create(new sbyte[28], new short[10], new int[24], new long[20]);
		Sub.init(100, 100, 100, 50);
		Map.init(100, 100, 100, 50);
		Rail.resize(0); Heisoku.resize(0); Antenna.resize(0); Signal.resize(0);
		FoBuild.resize(0); Form.resize(0); Bunki.init(4096); Train_rs.resize(0);
	}

	// A one-car train standing with both ends on rail ri, holding its block (Train_rs.setHeisoku).
	static int placeCar(int ti, int ri)
	{
		int st = Train_rs.add(1, -1, 0);
		Train_rs.m_ari[st * 2] = Train_rs.m_ari[st * 2 + 1] = ri;
		Train_rs.m_arp[st * 2] = Train_rs.m_arp[st * 2 + 1] = 103680;
		Train_rs.setHeisoku(ti, st, 1);
		return st;
	}

	// Signal blocks: signals set on a line split it into blocks; a train holds its block, and the
	// signal into the block before it shows caution (9) until the train has left; no other train
	// may move into a held block.
	[Fact]
	public void HeisokuBlocks()
	{
		newRailMap();
		Heisoku.addRail(0, 12, Z, 0, 0, Z, 0, 3000);
		Heisoku.addSignalAntennaHeisoku(Z, 0, 1000, 3);           // MainCanvas.setSignal
		Heisoku.addSignalAntennaHeisoku(Z, 0, 2000, 3);
		int a = Rail.getIndex(Z, 0, 0, Z, 0, 1000), b = Rail.getIndex(Z, 0, 1000, Z, 0, 2000), c = Rail.getIndex(Z, 0, 2000, Z, 0, 3000);
		Assert.Equal(3, Heisoku.count());
		Assert.True(Rail.getHS(a) != Rail.getHS(b) && Rail.getHS(b) != Rail.getHS(c));
		// A train moving on to a piece reads the signal with the piece's value flipped
		// (MainCanvas.moveRail): b ^ DIR heading east into B, toward C; b heading west.
		placeCar(0, c);
		Assert.Equal(new[] { 9, 100 }, new int[] { Heisoku.getSignalSP_rail(b ^ DIR), Heisoku.getSignalSP_rail(b) });
		Heisoku.delTrain(0);
		Assert.Equal(100, Heisoku.getSignalSP_rail(b ^ DIR));
		placeCar(0, c);
		int st1 = placeCar(1, b);
		Assert.Equal(0, Train_rs.moveRail(1, st1, c ^ DIR));
		Assert.Equal(b, Train_rs.getRI(st1, 0));
		Heisoku.delTrain(0);
		Assert.Equal(1, Train_rs.moveRail(1, st1, c ^ DIR));
		Assert.Equal(1, Heisoku.getTI_Rail(c));
	}

	// A train type (TrainSpec line: name, speed, acceleration, braking, middle cars, length, colour).
	static int trainType()
	{
		J_String spec = new J_String();
		spec.op_Assign("試験\t120\t30\t50\t2\t20\tff0000");
		return TrainSpec.add(new TrainSpec("", spec, 0));
	}

	// A train's braking toward its stop: braking distance v*(v/b)/2; with room left it speeds up
	// while slower than 150 and its limit (here the signal's, 50 a step), else cruises to the
	// point where braking must start; without room it brakes now.
	[Fact]
	public void TrainBraking()
	{
		int tp = trainType();
		newRailMap();
		Heisoku.addRail(0, 12, Z, 0, 0, Z, 0, 3000);
		Sub.s_iTSDenominator = 1;
		Train.m_max = 1; Train.resize(0);
		Train.add(0, tp, 1, 0);
		Train_rs.m_ari[Train.obj[0].m_rs * 2] = Rail.getIndex(Z, 0, 0, Z, 0, 3000);
		Train.m_timesc = 4;
		int[][] cases = { new[] { 100, 100, 1000, 3, 1000 }, new[] { 2, 100, 1000, 4, 900 }, new[] { 100, 200, 1000, 4, 600 }, new[] { 100, 200, 300, 5, 300 } };
		foreach (int[] c in cases)
		{
			Train.m_Signal[0] = (sbyte)c[0];
			Train.m_SP[0] = c[1];
			Train.m_NP[0] = c[2];
			Train.searchForm_checkBD(0, 1);
			Assert.Equal(new[] { c[3], c[4] }, new[] { (int)Train.m_ac[0], Train.m_NP[0] });
		}
	}

	// A train stands at its platform until the next departure of the platform's dia: v departures
	// spread over a 30-minute slot of value v (new platform: 1 a slot at night, 33 = 1 and the
	// marking bit at 03:30, 3 from 04:00), none in a slot of 0 (on to the next day), -1 with none.
	[Fact]
	public void PlatformDepartures()
	{
		newRailMap();
		int f = Form.add(0), m = 60 * 60;
		Assert.Equal(new[] { 30 * m - 1, 30 * m - 1, 10 * m }, new[] { Form.getLeaveWait(f, 1), Form.getLeaveWait(f, 210 * m + 1), Form.getLeaveWait(f, 5184000 + 240 * m) });
		for (int i = 1; i < Sub.getDiaCount(); i++) { Form.m_DD[f * Sub.getDiaCount() + i] = 0; }
		Assert.Equal(5184000 - 1, Form.getLeaveWait(f, 1));
		Form.m_DD[f * Sub.getDiaCount()] = 0;
		Assert.Equal(-1, Form.getLeaveWait(f, 1));
	}

	// Traveler.advance steps down the table: a traveller whose walk ends starts waiting for its
	// train in the same tick (joining the group already waiting), and the one before it still moves.
	[Fact]
	public void TravelersWalkOnToTheirTrain()
	{
		Station.resize(0); Station.resize(2);
		Transfer.m_max = Destination.m_max = Traveler.m_max = 10;
		Transfer.resize(0); Destination.resize(0); Traveler.resize(0); Route.resize(0); Route.resize(1);
		Route.m_sw[4] = 0;                                                // a walk of no length
		int walk = Transfer.add(1, 0, 0, 0, 0, new[] { 0 });
		int ride = Transfer.add(6, 0, 0, 1, 1, new[] { 16384 + 0, 16384 + 1 });
		int d = Destination.add(0, 0, 1, 1, new[] { walk, ride });
		Traveler.add(d, 0, 5); Traveler.add(d, 0, 7);
		Traveler.advance(10);
		Assert.Equal(new[] { 0, int.MinValue, 12 }, new int[] { Traveler.obj[0].isValid(), Traveler.obj[1].m_sdwC, Station.getWaitingNum(0) });
	}

	// A leg that ends frees the routes no other leg uses; a leg by train holds stations, not routes.
	[Fact]
	public void TransferDelFreesUnusedRoutes()
	{
		Transfer.m_max = 10;
		Transfer.resize(0); Route.resize(0); Route.resize(2);
		Route.m_sw[4] = Route.m_sw[9] = 0;
		int a = Transfer.add(1, 0, 0, 1, 1, new[] { 0, 1 });
		Transfer.add(1, 0, 0, 2, 2, new[] { 1 });
		int ride = Transfer.add(6, 0, 0, 1, 1, new[] { 16384 + 0, 16384 + 1 });
		Transfer.del(a);
		Transfer.del(ride);
		Assert.Equal(new[] { 0, 1 }, new int[] { Route.isValid(0), Route.isValid(1) });
	}

	// A station removed takes the travellers bound for it, riders too, off the trains' tallies.
	[Fact]
	public void StationRemovalTakesItsRidersOffTheTrain()
	{
		Station.resize(0); Station.resize(2);
		Transfer.m_max = Destination.m_max = Traveler.m_max = 10;
		Transfer.resize(0); Destination.resize(0); Traveler.resize(0); Route.resize(0);
		int t = Transfer.add(6, 0, 0, 9, 9, new[] { 16384 + 0, 16384 + 1 });
		Traveler.add(Destination.add(0, 0, 9, 9, new[] { t }), -1, 300);   // aboard train 0
		Train_rs.resize(0); Train.resize(0); Train.resize(1);
		Train.obj[0] = new Train(1, 0);
		Traveler.remove_Station(1);
		Assert.Equal(new[] { 0, 0 }, new[] { Traveler.count(), Train.m_iPassenger[0] });
	}

	// Travellers: a group waiting at its station boards the train that first reaches its next
	// stop (counted from each train's arrival), as far as the seats go (255% of 100 per car), the
	// rest waiting on as a clone; where the leg ends they get off and walk on to the next leg.
	[Fact]
	public void TravelerBoardingAndAlighting()
	{
		Sub.s_sbDiaUnit = 30;
		Map.init(10, 10, 100, 50);
		Station.resize(0); Station.resize(2);
		Form.resize(0); Form.resize(2); Form.m_st[0] = 0; Form.m_st[1] = 1;
		Transfer.m_max = Destination.m_max = Traveler.m_max = 10;
		Transfer.resize(0); Destination.resize(0); Traveler.resize(0); Route.resize(0);
		int t = Transfer.add(6, 0, 0, 9, 9, new[] { 16384 + 0, 16384 + 1 });   // by train, station 0 to 1
		int tr = Traveler.add(Destination.add(0, 0, 9, 9, new[] { t }), int.MinValue, 300);
		Station.addWaitingRide(0, tr);
		Train_rs.resize(0); Train.resize(0); Train.resize(2);
		for (int i = 0; i < 2 * 2048; i++) Train.m_aDiaLe[i] = -1;
		// Timetables form 1, 0, 1: train 0 arrives at form 0 at 300 and at form 1 at 600; train 1
		// at 500 and 700, later though its run is shorter.
		int[][] dia = { new[] { 300, 600 }, new[] { 500, 700 } };
		for (int n = 0; n < 2; n++)
		{
			Train.obj[n] = new Train(1, 0);
			Train.m_n[n] = (short)n;
			Train.m_aDiaFo[n * 2048] = Train.m_aDiaFo[n * 2048 + 2] = 1;
			Train.m_aDiaAr[n * 2048 + 1] = dia[n][0]; Train.m_aDiaAr[n * 2048 + 2] = dia[n][1];
			Train.m_aDiaLe[n * 2048] = 0; Train.m_aDiaLe[n * 2048 + 1] = dia[n][0] + 60; Train.m_aDiaLe[n * 2048 + 2] = dia[n][1] + 60;
			Train.arrive(n, dia[n][0], 0);
		}
		Assert.Equal(new[] { 1, 0 }, new[] { Train.getStartForm(0), Train.getStartMS(0) });   // the entry left last
		Assert.Equal(255, Traveler.takeTrain(0)[0]);
		Assert.Equal(new[] { 255, 45, -1 }, new[] { Train.m_iPassenger[0], Station.getWaitingNum(0), Traveler.obj[tr].m_sdwC });
		Train.m_NF[0] = 1;
		Assert.Equal(255, Traveler.trainGetOff(0)[0]);
		Assert.Equal(new[] { 0, 1, 0 }, new[] { Train.m_iPassenger[0], (int)Traveler.obj[tr].m_sbDTI, Traveler.obj[tr].m_sdwC });
	}
}
