using Xunit;
public class SmokeTests {
	[Fact] public void Pow2() { Assert.Equal(8, TUL.pow_2(3)); }
}
