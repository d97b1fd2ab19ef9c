/*
 * One parsed chat message with sender, time, text and flags; unlike the other lists here,
 * MediaItems has no initializer and starts null.
 */
using System;
using System.Collections.Generic;

namespace sytevik
{
    public class ChatMessage
    {
        public string? MessageId { get; set; }
        public DateTime? Timestamp { get; set; }
        public string? Sender { get; set; }
        public string? Text { get; set; }
        public bool IsSystemMessage { get; set; }
        public bool IsMine { get; set; }
        public List<ChatMedia> MediaItems { get; set; }
    }
}
