/*
 * Holds one column's list of messages, starting empty rather than null.
 */
using System.Collections.Generic;

namespace sytevik
{
    public class ChatColumn
    {
        public List<ChatMessage> Messages { get; set; } = new List<ChatMessage>();
    }
}
