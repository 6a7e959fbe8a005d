// Stand-in for DotNetCieca.Helpers.Catalogs: descriptions of the EMS labour type and labour
// operation codes.
using System.Collections.Generic;

namespace DotNetCieca.Helpers
{
    public static class Catalogs
    {
        public static readonly Dictionary<string, string> PartType = new Dictionary<string, string>
        {
            { "LAB", "Labor - Body" },
            { "LAR", "Labor - Refinish" },
            { "LAF", "Labor - Frame" },
            { "LAS", "Labor - Structural" },
            { "LAM", "Labor - Mechanical" },
            { "LAE", "Labor - Electrical" },
            { "LAD", "Labor - Diagnostic" },
            { "LAG", "Labor - Glass" },
            { "OP2", "Operation - Remove/Install" },
            { "OP6", "Operation - Refinish" },
            { "OP9", "Operation - Repair" },
            { "OP11", "Operation - Remove/Replace" },
            { "OP15", "Operation - Blend" },
            { "OP16", "Operation - Sublet" }
        };
    }
}
