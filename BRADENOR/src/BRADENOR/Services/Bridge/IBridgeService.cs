/*
 * Base bridge contract for client and server: async invalidation.
 */
namespace BRADENOR.Services.Bridge;

public interface IBridgeService
{
    Task InvalidateService();
}
