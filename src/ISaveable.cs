/*
 * Lets a component write and read its own part of a binary save file.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public interface ISaveable
{
    void SaveGame(BinaryFormatter bf, FileStream file);
    void LoadGame(BinaryFormatter bf, FileStream file);
}
