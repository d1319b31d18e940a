namespace NS_Goku
{
    //Buff index of the mod's own buff, past the game's buff indexes
    public static class CustomBuffs
    {
        public const int PoweringUp_BuffIndex = 1000;
    }

    //Damage type flags of the mod's own, past the game's damage types
    public static class DamageTypes
    {
        /// <summary>
        /// 1u &lt;&lt; 31 is the highest bit a uint can hold, so it stays above any lower flag
        /// bits.
        /// </summary>
        public const uint NoDodge = 1u << 31;//Bypasses Ultra Instinct's dodge, used for KiDash
    }
}
