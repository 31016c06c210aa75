/*
 * Content item model whose ids start with contents-. It references a category, location, room and
 * attachments, and Summary derives a one-line preview from Details, returning an empty string when
 * Details is null.
 */
using System;
using System.Collections.Generic;

namespace BelbeLor.Core.Data.Models
{
    public class Content : ModelBase
    {
        public Content() : base("contents-")
        {
        }

        public string AssignedHeir { get; set; }

        public string Details { get; set; }

        public int CategoryId { get; set; }

        public string LocationId { get; set; }

        public int RoomId { get; set; }

        public IEnumerable<string> Attachments { get; set; }

        public string Summary
        {
            get
            {
                if (Details == null)
                {
                    return "";
                }

                // Cuts at the first Environment.NewLine past index 0; where NewLine is "\n",
                // "Sofa\nBlue" gives "Sofa". A match at index 0 counts as no match, so a leading
                // break is not used.
                var cpos = Details.IndexOf(Environment.NewLine, StringComparison.Ordinal);

                if (cpos > 0)
                {
                    return Details.Substring(0, cpos);
                }

                // Fallback for lone carriage returns, so "Sofa\rBlue" gives "Sofa"; with no break
                // past index 0, the whole Details string is returned.
                cpos = Details.IndexOf("\r", StringComparison.Ordinal);

                return cpos > 0 ? Details.Substring(0, cpos) : Details;
            }
        }
    }
}
