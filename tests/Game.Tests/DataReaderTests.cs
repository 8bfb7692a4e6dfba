/*
 * Checks that DataReader.Read keys each row's cells by the column names on the text's second line
 * and stops reading at the first blank line.
 */
using XDataParser;
using Xunit;

public class DataReaderTests
{
    [Fact]
    public void ReadFillsRowsByColumnNameUntilBlankLine()
    {
        string text = "w\nID,Name\nint,string\nid,name\n0,Sword\n1,Axe\n\n2,Lost\n";
        DataCollection datas = new DataCollection();
        DataReader.Read(text, datas);
        Assert.Equal(2, datas.RowCount);
        Assert.Equal("Axe", datas.GetRow(1)["Name"].DataValue);
        Assert.Equal("0", datas.GetRow(0)["ID"].DataValue);
        // "2,Lost" comes after the blank line, so it is never read, and asking for the third row
        // returns null.
        Assert.Null(datas.GetRow(2));
    }
}
