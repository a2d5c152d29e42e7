/*
 * Sequential-layout structs for licence information: four SDK version bytes, a product count and a
 * fixed-length inline array of product entries. Each product entry carries its id, a feature count
 * and four feature slots.
 */
using System.Runtime.InteropServices;

namespace Zenrerio.SDK
{
    [StructLayout(LayoutKind.Sequential)]
    public struct fastLicenseProviderGuardantFeature_t
    {
        public uint id;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct fastLicenseProviderGuardantProduct_t
    {
        public uint id;
        public int featuresCount;
        /// <summary>
        /// Four separate fields rather than an array keep the feature slots inline in the product
        /// entry's layout.
        /// </summary>
        public fastLicenseProviderGuardantFeature_t features0;
        public fastLicenseProviderGuardantFeature_t features1;
        public fastLicenseProviderGuardantFeature_t features2;
        public fastLicenseProviderGuardantFeature_t features3;
    }

    [StructLayout(LayoutKind.Sequential)]
    public partial struct fastLicenseInfo_t
    {
        public byte sdkVersion0;
        public byte sdkVersion1;
        public byte sdkVersion2;
        public byte sdkVersion3;
        public int guardantProductsCount;
        /// <summary>
        /// Embedded inline with a fixed element count, like the component array in
        /// fastJ2kImageInfo_t.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = FAST_LIC_PROD)]
        public fastLicenseProviderGuardantProduct_t[] guardantProducts;
    }
}
