using System;
using Lib;
using Xunit;

public class FormatTests
{
    [Fact]
    public void SqlMetniDegerleriBicimlenir()
    {
        Assert.Equal("12.346", Format.Fyt(12.3456m));
        Assert.Equal("1.23457", Format.Dec(1.234567m));
        Assert.Equal("1", Format.Bit(true));
        Assert.Equal("N'OBrien'", Format.Str(" O'Brien "));
        Assert.Equal("N''", Format.Str(null));
        Assert.Equal("'2026-01-02 03:04:05'", Format.Trh(new DateTime(2026, 1, 2, 3, 4, 5), true));
        Assert.Equal("'2026-01-02'", Format.Trh(new DateTime(2026, 1, 2, 3, 4, 5), false));
        Assert.Equal("NULL", Format.Trh(DateTime.MinValue, true));
    }
}
