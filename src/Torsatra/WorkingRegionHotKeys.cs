namespace Torsatra
{
    public static class WorkingRegionHotKeys
    {
        public static bool IS_CAN_NOT_USE_HOT_KEYS;
    }
}
