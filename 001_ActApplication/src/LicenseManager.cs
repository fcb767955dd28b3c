namespace Act.Shared.Licensing
{
    public enum ProductTier
    {
        Unlicensed,
        Standard,
        Premium
    }

    /// <summary>The product's licence on this machine.</summary>
    public class LicenseManager
    {
        /// No licence is installed on this machine, so the product runs with no tier.
        public ProductTier ProductTier
        {
            get { return ProductTier.Unlicensed; }
        }
    }
}
