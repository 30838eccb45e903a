using System;
using UnityEngine;

/// <summary>
/// Represents a path to the resource of a game asset.
/// </summary>
[Serializable]
public class ResourcePath : ICloneable, IEquatable<ResourcePath> {
    /// <summary>
    /// Indicator for the place the resource is saved.
    /// </summary>
    [SerializeField] public ResourceLocation location;

    /// <summary>
    /// The URI path to the asset bundle that contains the asset if stored in an asset bundle.
    /// </summary>
    [SerializeField] public string bundleUri;

    /// <summary>
    /// The internal path to the game asset.
    /// </summary>
    [SerializeField] public string assetName;
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ResourcePath"/> class.
    /// </summary>
    public ResourcePath() {
        // bundleUri is left null here.
        location = ResourceLocation.Resources;
        assetName = string.Empty;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourcePath"/> class.
    /// </summary>
    /// <param name="other">Another resource path object to copy fields from.</param>
    public ResourcePath(ResourcePath other) {
        // other must not be null. The copy is field by field, like Clone.
        this.location = other.location;
        this.bundleUri = other.bundleUri;
        this.assetName = other.assetName;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourcePath"/> class.
    /// </summary>
    /// <param name="location">The locatin where the resource is stored.</param>
    /// <param name="assetName">The in-project path to the resource.</param>
    public ResourcePath(ResourceLocation location, string assetName) {
        // bundleUri is left null here.
        this.location = location;
        this.assetName = assetName;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourcePath"/> class.
    /// </summary>
    /// <param name="location">The locatin where the resource is stored.</param>
    /// <param name="bundleUri">The URI path to the asset bundle that contains the resource.</param>
    /// <param name="assetName">The in-bundle path to the resource.</param>
    public ResourcePath(ResourceLocation location, string bundleUri, string assetName) {
        this.location = location;
        this.bundleUri = bundleUri;
        this.assetName = assetName;
    }
#endregion
#region Functions
    /// <inheritdoc />
    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>A new, independent copy of this instance.</returns>
    public object Clone() {
        // This is a shallow copy, but the fields are an enum and strings, so changing the copy's
        // fields does not touch the original.
        return MemberwiseClone();
    }

    /// <inheritdoc />
    // <summary>
    // Determines whether the specified <see cref="System.Object" /> is equal to this instance.
    // </summary>
    public override bool Equals(object obj) {
        // Null or any other type gives false.
        if (obj is ResourcePath path)
            return Equals(path);
        return false;
    }

    /// <inheritdoc />
    /// <summary>
    /// Determines whether the specified <see cref="ResourcePath" /> is equal to this instance.
    /// </summary>
    public bool Equals(ResourcePath other) {
        if(other == null)
            return false;
        // bundleUri only counts for asset bundles. For other locations, paths that differ only in
        // bundleUri are equal.
        if (location == ResourceLocation.AssetBundle)
            return location == other.location &&
                   bundleUri == other.bundleUri &&
                   assetName == other.assetName;

        return location == other.location && assetName == other.assetName;
    }

    /// <inheritdoc />
    public override int GetHashCode() {
        // The hash follows Equals, so equal paths hash alike. assetName must not be null here, and
        // for asset bundles neither may bundleUri.
        if (location == ResourceLocation.AssetBundle)
            return bundleUri.GetHashCode() ^ assetName.GetHashCode();
        return assetName.GetHashCode();
    }
#endregion
}
