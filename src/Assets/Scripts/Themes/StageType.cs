/*
 * Three stage kinds, Canyon, Forest and Snow, valued zero to two.
 */
namespace Assets.Scripts.Themes
{
    public enum StageType
    {
        Canyon,
        Forest,
        Snow
    }
}
