// Stands in for a device query that tells whether the screen is an iPhone X's: the stand-in's screen is not.
public static class IphoneXSupport
{
    public static bool IsPhoneX => false;
}
