/*
 * Serializable tooltip content made of a title, a description and extra titled sections. Both
 * constructors leave the sections list created and empty, so callers can add to it directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data
{

    [Serializable]
    public class TooltipDetail
    {
        public string title;
        [TextArea]
        public string description;
        public List<TooltipSection> sections = new();

        public TooltipDetail()
        {
        }

        public TooltipDetail(string title, string description)
        {
            this.title = title;
            this.description = description;
        }
    }
}
