/*
 * Five named choices for how a banner symbol is fitted.
 */
namespace Banner
{
    public enum BannerSymbolFit
    {
        Expand,
        Full,
        Height,
        Width,
        Fit
    }
}
