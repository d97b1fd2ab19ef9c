/*
 * A page holding an ordered list of columns, initially empty.
 */
using System.Collections.Generic;

namespace sytevik
{
    public class ChatPage
    {
        public List<ChatColumn> Columns { get; set; } = new List<ChatColumn>();
    }
}
