/*
 * Extends DriveFileEntity with labels, description, starred and trashed state, kept in private
 * fields behind get/set method pairs. JsonSerializer binds only public properties, so
 * deserialization never fills these fields. The file mapper sets the description to the raw
 * exportLinks JSON.
 */
namespace GoogleDrive;

using BrireBex.Core.Entity;

public class GoogleDriveFile : DriveFileEntity
{
    private string[] _labels;
    private string _description;
    private bool _isStarred;
    private bool _isTrashed;
    
    public GoogleDriveFile() : base()
    {
        
    }

    public string[] GetLabels()
    {
        return _labels;
    }

    public void SetLabels(string[] value)
    {
        _labels = value;
    }

    public string GetDescription()
    {
        return _description;
    }

    public void SetDescription(string value)
    {
        _description = value;
    }

    public bool GetIsStarred()
    {
        return _isStarred;
    }

    public void SetIsStarred(bool value)
    {
        _isStarred = value;
    }

    public bool GetIsTrashed()
    {
        return _isTrashed;
    }

    public void SetIsTrashed(bool value)
    {
        _isTrashed = value;
    }
}
