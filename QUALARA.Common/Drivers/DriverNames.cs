/*
 * Holds the manufacturer key that DriverStoreInfoFactory uses to look up driver lists.
 */
namespace QUALARA.Common.Drivers
{
    public static class DriverNames
    {
        public const string Byk = "BYK";
    }
}
