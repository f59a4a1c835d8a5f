// Stand-in for the licence server that LicenseClient asks for the organisation's settings. It
// always refuses: every request gets 403 Forbidden and no data. No key is made and nothing passes
// the licence check.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LicenseServer;

public static class LicenseServerStub
{
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        app.Run(context =>
        {
            context.Response.StatusCode = StatusCodes.Status403Forbidden;
            return Task.CompletedTask;
        });
        return app;
    }
}
