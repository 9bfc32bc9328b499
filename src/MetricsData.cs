/*
 * Static bag of values read by reflection in Metrics.GetStringWithAllMetricsData, where each
 * property name becomes a query key, so renaming a property changes what is sent.
 */
namespace SpaceCraft
{
    public static class MetricsData
    {
        public static string uId { get; set; }
        public static string timePlayed { get; set; }
        public static string v { get; set; }
        public static int quality { get; set; }
        public static string playerPos { get; set; }
        public static string project { get; set; } = "PlanetCrafterAlpha2";
        /// <summary>
        /// Int properties are never null, so they are sent even when left at their defaults.
        /// </summary>
        public static int constructions { get; set; } = 0;
        public static int crafts { get; set; } = 0;
    }
}
