namespace WELLEVIO
{
    /// <summary>
    /// Kind of a manifest item, which decides how GameManager loads it.
    /// </summary>
    public enum AssetType
    {
        AtlasFile,
        ImageFile,
        SpineFile,
        DataFile,
        MusicFile,
        SFXFile,
        FontFile,
        BitmapFontFile
    }
}
