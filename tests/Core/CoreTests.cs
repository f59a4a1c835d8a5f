using Core;
using Xunit;

namespace Tests.Core;

public class CoreTests
{
    [Fact]
    public void ServiceException_ReportsItsStatusSubCodeAndMessage()
    {
        // Status 409 and sub-code 7 must both appear in the text.
        var text = new ServiceException(409, "locked", 7).ToString();
        Assert.Contains("409", text);
        Assert.Contains("7", text);
        Assert.Contains("locked", text);
    }

    [Fact]
    public void TransferRecord_FindsAnAttributeOnlyUnderItsNamespacedKey()
    {
        var record = new TransferRecord();
        record.Attributes[TransferRecord.BuildKey("DAV:", "getetag")] = "e1";
        Assert.Equal("e1", record.GetAttribute("DAV:", "getetag"));
        // The same name under another namespace is a different key.
        Assert.Null(record.GetAttribute("other:", "getetag"));
    }
}
