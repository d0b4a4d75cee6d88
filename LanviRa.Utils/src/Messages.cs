/*
 * Holds shared predefined messages; Unknown is uncoded and its text is the bare "{0}" placeholder.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Genexus.Common;

namespace LanviRa.Utils
{
    public class Messages
    {
        public Messages() { }

        public static readonly Message Unknown = new Message();
    }
}; // LanviRa.Utils
