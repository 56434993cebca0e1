/// <summary>
/// Holds the four branding logos, each loaded from the web or the local cache.
/// </summary>
public class BrandingHandler
{
    public static BrandingHandler Instance = new BrandingHandler();

    public TextureFromWeb customerSmall = new TextureFromWeb();
    public TextureFromWeb customerLarge = new TextureFromWeb();
    public TextureFromWeb resellerSmall = new TextureFromWeb();
    public TextureFromWeb resellerLarge = new TextureFromWeb();
}
