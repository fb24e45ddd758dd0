// Stand-in for Unity Addressables (UnityEngine.ResourceManagement.ResourceLocations). Holds only what
// src/ calls: a location is an address under the Assets root.
using System;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        /// <summary>The address, e.g. "Assets/Configs/Actor.csv".</summary>
        string InternalId { get; }

        string PrimaryKey { get; }

        Type ResourceType { get; }
    }

    internal sealed class StandInResourceLocation : IResourceLocation
    {
        internal StandInResourceLocation(string address, Type resourceType)
        {
            InternalId = address;
            PrimaryKey = address;
            ResourceType = resourceType;
        }

        public string InternalId { get; private set; }

        public string PrimaryKey { get; private set; }

        public Type ResourceType { get; private set; }

        public override string ToString()
        {
            return InternalId;
        }
    }
}
