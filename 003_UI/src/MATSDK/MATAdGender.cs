namespace MATSDK
{
    // Enum for Gender
    public enum MATAdGender
    {
        /// <summary>
        /// UNKNOWN comes first, so it is 0 and the default value.
        /// </summary>
        UNKNOWN,
        MALE,
        FEMALE
    }
}
