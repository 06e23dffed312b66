/*
 * Enumerates the challenge sort options; NONE is the default value 0.
 */
namespace Assets.GUI.MainMenu
{
    public enum EChallengeSort
    {
        NONE,
        COMPLETED,
        UNCOMPLETED,
        NEWEST,
        ALPHABETICAL,
        SCAVENGE,
        SURVIVAL
    }
}
