/*
 * Event arguments carrying one drive file together with a list of files. Both are set in the
 * constructor and have private setters.
 */
using System;
using System.Collections.Generic;
using Core;
using BrireBex.Core.Entity;

namespace App.Drives;

public class DriveFileEventArgs : EventArgs, IDriveFileHolder
{
    public DriveFileEventArgs(DriveFileEntity file, IList<DriveFileEntity> files)
    {
        File = file;
        Files = files;
    }

    public DriveFileEntity File { get; private set; }

    public IList<DriveFileEntity> Files { get; private set; }
}
