/*
 * Names the two origins a contact can have: Local or Organization.
 */
namespace BRADENOR.Models;

public enum ContactSource
{
    Local,
    Organization
}
