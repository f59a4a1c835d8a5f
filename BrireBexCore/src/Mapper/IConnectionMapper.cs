/*
 * Turns JSON text into one ConnectionEntity for a given drive type.
 */
using BrireBex.Core.Entity;

namespace BrireBex.Core.Mapper;

public interface IConnectionMapper<T> where T: IDriveType
{
    ConnectionEntity MapSingle(string jsonContent);
}
