namespace JalviRio.ZalveRex.AntennaGenius.Classes
{
    /// <summary>
    /// One read-only row of an InfoNetwork property list.
    /// </summary>
    public class InfoNetworkitem
    {
        public string Category { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public object Value { get; set; }
    }
}
