/*
 * Describes one file or folder of a drive, with string-typed metadata, sharing flags and parent
 * links. Childrens holds nested items: DriveFileEntityChildrensMapper adds every listed item whose
 * ParentId equals this Id, which turns a flat listing into a tree.
 */
namespace BrireBex.Core.Entity
{
    public class DriveFileEntity
    {

        /// <summary>
        /// Starts Childrens as an empty list so the childrens mapper can call Add without a null
        /// check; assigning null through the setter removes that guarantee.
        /// </summary>
        public DriveFileEntity()
        {
            childrens = new List<DriveFileEntity>();
        }

        protected string id;

        protected string name;

        /// <summary>
        /// Size and the date fields are kept as text, so no numeric or date parsing happens in this
        /// class.
        /// </summary>
        protected string size;

        protected string mimeType;

        protected bool isFolder;

        protected bool isShared;

        protected string ownerMail;

        protected string lastModifyingUsername;

        protected string lastModifyingDatetime;

        protected string extension;

        protected string creationDate;

        protected string parentId;

        protected string remoteItemId;

        /// <summary>
        /// Nullable, unlike the other string fields. DriveRequestor's content and update calls take
        /// a matching optional parentReferenceDriveId argument that defaults to null.
        /// </summary>
        protected string? parentReferenceDriveId;

        protected List<DriveFileEntity> childrens;

        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string Size { get => size; set => size = value; }
        public string MimeType { get => mimeType; set => mimeType = value; }
        public bool IsFolder { get => isFolder; set => isFolder = value; }
        public bool IsShared { get => isShared; set => isShared = value; }
        public string OwnerMail { get => ownerMail; set => ownerMail = value; }
        public string LastModifyingUsername { get => lastModifyingUsername; set => lastModifyingUsername = value; }
        public string LastModifyingDatetime { get => lastModifyingDatetime; set => lastModifyingDatetime = value; }
        public string Extension { get => extension; set => extension = value; }
        public string CreationDate { get => creationDate; set => creationDate = value; }
        public string ParentId { get => parentId; set => parentId = value; }
        public string RemoteItemId { get => remoteItemId; set => remoteItemId = value; }
        public string ParentReferenceDriveId { get => parentReferenceDriveId; set => parentReferenceDriveId = value; }
        public List<DriveFileEntity> Childrens { get => childrens; set => childrens = value; }
    }
}
