using Xunit;

// Platforms (FoBuild) through Form, the game's front for them. Both tables are static, so the
// tests of this class run one after another and start from empty tables.
[Collection("static tables")]
public class FoBuildTests {

	static void clear() {
		Sub.s_sbDiaUnit = 30;
		Form.resize(0);
		FoBuild.resize(0);
	}

	[Fact]
	public void PlatformBesideRailIsFoundByItsStationAndRemoved() {
		clear();
		int fb = Form.addFoBuild(0, 4, -1, 7, 10, 0, 0, 10, 0, 160, 300);
		int fo = FoBuild.m_fo[fb];

		Assert.Equal(4, Form.getSt_fb(fb));
		Assert.Equal(fo, Form.searchIndex(10, 0, 160));
		Assert.Equal(fo, Form.searchIndex_ri(7 | 0x40000000));
		Assert.Equal(new[] { fb }, Form.searchFoBuild_Station(4));
		Assert.Equal(160, Form.getLength(fo));

		// The last building of the form frees the form too.
		Assert.Equal(fo | 1 << 14, Form.removeFoBuild(10, 0, 160, 10, 0, 0));
		Assert.Equal(0, Form.isValid(fo));
		Assert.Null(Form.searchFoBuild_Station(4));
		Assert.Equal(-1, Form.searchIndex_ri(7));
	}

	[Fact]
	public void BuildingAtAFormEndJoinsItAndRemovingOneKeepsTheForm() {
		clear();
		int fb1 = Form.addFoBuild(1, 2, -1, 3, 10, 0, 0, 10, 0, 160, 300);
		int fb2 = Form.addFoBuild(1, 2, -1, 4, 10, 0, 160, 10, 0, 320, 290);
		int fo = FoBuild.m_fo[fb1];

		Assert.Equal(fo, FoBuild.m_fo[fb2]);
		Assert.Equal(1, Form.count());
		Assert.Equal(320, Form.getLength(fo));
		Assert.Equal(290, Form.getGYM_si(2));

		Assert.Equal(fo, Form.removeFoBuild_rail(3));
		Assert.Equal(1, Form.isValid(fo));
		Assert.Equal(160, Form.getLength(fo));
	}

	[Fact]
	public void PlatformWithoutStationOrRailOrOnAnOccupiedRailIsRefused() {
		clear();
		Form.addFoBuild(0, 1, -1, 5, 10, 0, 0, 10, 0, 160, 300);

		Assert.Equal(-1, Form.addFoBuild(0, -1, -1, 6, 10, 0, 200, 10, 0, 360, 300));

		Assert.Equal(-1, Form.addFoBuild(0, 1, -1, 5 | 0x40000000, 10, 0, 0, 10, 0, 160, 300));
		Assert.Equal(-1, Form.addFoBuild(0, 1, -1, -1, 10, 0, 200, 10, 0, 360, 300));
		Assert.Equal(1, FoBuild.size());
	}
}
