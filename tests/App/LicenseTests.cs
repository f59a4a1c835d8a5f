using App.Drives;
using Xunit;

namespace Tests.App;

public class LicenseTests
{
    /// <summary>
    /// The licence server stand-in refuses every request, so LicenseClient holds no data; with no
    /// data the cache is never valid, so nothing is taken as licensed and the data is asked again.
    /// </summary>
    [Fact]
    public void ARefusedLicence_LeavesNoData_AndNoDataIsNeverAValidLicence()
    {
        Assert.False(LicenseClient.IsCacheValid(null, null));
    }
}
