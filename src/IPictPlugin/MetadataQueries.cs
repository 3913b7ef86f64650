/*
 * Holds WPF metadata query paths for GPS latitude and longitude with their hemisphere letters,
 * EXIF date taken, IPTC keywords and header padding; ImageMetadataManager uses the location,
 * keyword and padding paths with GetQuery and SetQuery.
 */
namespace IPictPlugin
{
    public static class MetadataQueries
    {
        public const string LatDirection           = @"/app1/ifd/gps/subifd:{char=1}";
        public const string Latitude               = @"/app1/ifd/gps/subifd:{ulong=2}";
        public const string LongDirection          = @"/app1/ifd/gps/subifd:{char=3}";
        public const string Longtitude             = @"/app1/ifd/gps/subifd:{ulong=4}";
        public const string DateTimeTaken          = @"/app1/ifd/exif/subifd:{ulong=36867}";
        public const string Keywords               = @"/app13/irb/8bimiptc/iptc/keywords";
        public const string HeaderPadding          = @"/app1/ifd/PaddingSchema:Padding";
    }
}
