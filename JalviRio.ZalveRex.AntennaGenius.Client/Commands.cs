/*
 * Holds antenna band and stack settings: BandInfo fills itself by parsing one text record, while
 * callers fill StackInfo and its StackNode list, and each type offers a shallow Clone.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Net;

#pragma warning disable 1591

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
    public class BandInfo
    {
        public Band Band { get; set; }

        public int Number { get; set; }
        /// <summary>
        /// One-based form of Number, so Number 0 gives 1.
        /// </summary>
        public int NumberInfo => (Number + 1);

        public string Name { get; set; }
        public int FreqStart { get; set; }
        public int FreqStop { get; set; }

        public BandInfo (string info)
        {
            // Expects "number;name;start;stop". The name is optional, so "2;;7000;7300" gives an
            // empty Name. If the text doesn't match, every property keeps its default.
            var match = Regex.Match (info, @"^(\d+);(.+)?;(\d+);(\d+)$");

            if (match.Success) {
                Number = int.Parse (match.Groups [1].Value);
                // Each "|" in the name becomes ";".
                Name = match.Groups [2].Value.Replace ("|", ";");
                FreqStart = int.Parse (match.Groups [3].Value);
                FreqStop = int.Parse (match.Groups [4].Value);
            }
        }

        public BandInfo Clone ()
        {
            return (BandInfo) MemberwiseClone ();
        }
    }

    public class StackInfo
    {
        public StackMode Mode { get; set; }

        public int Length { get; set; }

        public List<StackNode> Nodes { get; set; }

        public StackInfo Clone ()
        {
            // Shallow copy: the clone shares the same Nodes list.
            return (StackInfo) MemberwiseClone ();
        }
    }

    public class StackNode
    {
        public int Number { get; set; }
        public IPAddress Address { get; set; }
        public short Port { get; set; }

        public StackNode Clone ()
        {
            return (StackNode)MemberwiseClone();
        }
    }
}
