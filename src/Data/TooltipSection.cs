/*
 * One titled block of tooltip text, held in TooltipDetail.sections. The parameterless constructor
 * leaves both strings null.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Data
{
    [Serializable]
    public class TooltipSection
    {
        public string title;
        [TextArea]
        public string description;

        public TooltipSection()
        {
        }

        public TooltipSection(string title, string description)
        {
            this.title = title;
            this.description = description;
        }
    }
}
