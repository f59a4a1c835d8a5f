/*
 * Pairs an e-mail with a drive. LineDriveMail holds the same pair plus an Avalonia image.
 */
using Avalonia.Media;

namespace BRADENOR.Models
{
    public class DriveMail
    {
        public string mail { get; set; }
        public string drive { get; set; }
    }

    public class LineDriveMail
    {
        public string mail { get; set; }
        public string drive { get; set; }
        public IImage image { get; set; }
    }
}
