/// <summary>
/// The content languages; the category URL arrays in ContentManager follow this order.
/// </summary>
public enum LANGUAGES
{
    ENG,
    TR,
    ESP
}
