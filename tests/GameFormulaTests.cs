/*
 * Checks the upgrade cost curve: levels 0 to 4 cost 1 to 5, then each step grows by one more after
 * every fifth level, so level 10 costs 11 * 3 - 15 = 18.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameFormulaTests
{
    [Fact]
    public void UpgradeCostGrowsByOneThenByTheCycleAfterEveryFiveLevels()
    {
        // cost(lv) = (lv + 1) * (cycle + 1) - 5 * (1 + .. + cycle), cycle = lv / 5
        int[] expected = { 1, 2, 3, 4, 5, 7, 9, 11, 13, 15, 18 };
        for (int lv = 0; lv < expected.Length; lv++)
            Assert.Equal(expected[lv], GameFormula.UpgradeCostFormula(lv));
    }
}
