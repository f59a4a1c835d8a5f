/*
 * Turns an XML permission listing into FilePermissionDetails objects. Each matching descendant
 * element becomes one permission, read from its direct children. Email and Owner are prefixed with
 * the server taken from the stored access token. DriveAccessTokenRequestor builds that token as
 * server, login name and app password joined by PathSeparator, so permissions are tied to that
 * account.
 */
using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using System.Xml.Linq;
using BrireBex.Core.Utils;
using Resources;

namespace App.Caching
{
    public class FilePermissionXmlMapper : IFilePermissionEntityMapper<INextcloudDrive>
    {
        private AccessTokenEntity _tokenEntity;

        /// <summary>
        /// The token entity must already hold a parsable access token; every mapped element reads
        /// its server.
        /// </summary>
        public FilePermissionXmlMapper(AccessTokenEntity tokenEntity)
        {
            _tokenEntity = tokenEntity;
        }

        public List<FilePermissionEntity> MapMultiple(string? xml)
        {
            // A null or malformed string makes XDocument.Parse throw; no empty list is returned.
            var document = XDocument.Parse(xml);
            return document.Descendants(StringTable.GetString22()).Select(MapPermission).ToList();
        }

        public FilePermissionEntity MapSingle(string? xml)
        {
            throw new NotSupportedException();
        }

        private FilePermissionEntity MapPermission(XElement element)
        {
            // Child elements are keyed by name. Two children with the same name make ToDictionary
            // throw an ArgumentException.
            var children = element.Elements().ToDictionary(e => e.Name, e => e.Value);

            // Parsed again for every element, so the result depends only on the token given to the
            // constructor.
            var accountId = PageCacheExtensions.GetPathVerify(_tokenEntity.AccessToken).Server;

            var permission = new FilePermissionDetails
            {
                Id = StaticTools.Get(children, (XName)StringTable.GetStringAlt23()),
                Roles = PageCacheExtensions.ToAccessLevel(StaticTools.Get(children, (XName)StringTable.GetString16())),
                Email = accountId + PageCacheExtensions.PathSeparator + StaticTools.Get(children, (XName)StringTable.GetString24())
            };

            // Path and Owner are set after the initializer because they are declared on
            // FilePermissionDetails rather than through the base entity's members.
            permission.Path = StaticTools.Get(children, (XName)StringTable.GetStringAlt13());
            permission.Owner = accountId + PageCacheExtensions.PathSeparator + StaticTools.Get(children, (XName)StringTable.GetStringAlt25());
            return permission;
        }
    }
}
