/*
 * Checks how History parses one at-sign separated record: ten fields fill the date, six prices in
 * the order high, low, Pc, close, open, Py, then value, volume and trade count, while a nine-field
 * record leaves the properties at their defaults.
 */
using Xunit;

public class HistoryTests
{
    [Fact]
    public void ReadsTenFieldsInOrder()
    {
        var history = new History("20240612@120@100@110@115@105@108@5000000@40000@25");

        Assert.Equal("20240612", history.DateOfDeal);
        Assert.Equal(new double[] { 120, 100, 110, 115, 105, 108 },
            new[] { history.HighPrice, history.LowPrice, history.PcPrice, history.ClosePrice, history.OpenPrice, history.PyPrice });
        Assert.Equal(5000000m, history.Value);
        Assert.Equal(40000m, history.Volume);
        Assert.Equal(25, history.Tno);
    }

    [Fact]
    public void OtherFieldCountLeavesDefaults()
    {
        var history = new History("20240612@120@100@110@115@105@108@5000000@40000");

        Assert.Null(history.DateOfDeal);
        Assert.Equal(0, history.HighPrice);
        Assert.Equal(0, history.Tno);
    }
}
