using System;

namespace sytevik
{
    /// <summary>
    /// One media file from the export, with its link back to a message through MessageId.
    /// </summary>
    public class ChatMedia
    {
        public string? FileName { get; set; }      // bv. IMG_1234.JPG
        public string? FullPath { get; set; }      // absoluut pad
        public string? MediaType { get; set; }     // "image", "video", "audio", "file"

        public DateTime? Timestamp { get; set; }   // wanneer uitgewisseld
        public string? Sender { get; set; }        // wie heeft het gestuurd
        public bool IsMine { get; set; }           // verstuurd door eigenaar
        public string? MessageId { get; set; }
    }
}
