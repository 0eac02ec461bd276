/*
 * Holds one static table, shared by every caller in the process, mapping a mutex name to the name
 * of its owner; a name missing from the table counts as unlocked, and setting a null owner deletes
 * the entry. The table can be written out with ES2 and replaced from a save.
 */
using System.Collections.Generic;

namespace SOLRETOR.PlaymakerAction
{
public static class FsmMutexes
{
    static Dictionary<string, string> mutexes = new Dictionary<string, string>();
    public static Dictionary<string, string> _mutexes { get { return mutexes; } }

    public static string GetOwnerName(string mutexName)
    {
        string name;
        return mutexes.TryGetValue(mutexName, out name) ? name : null;
    }

    public static void SetOwner(string mutexName, string ownerName)
    {
        if (ownerName == null)
        {
            mutexes.Remove(mutexName);
        }
        else if (!mutexes.ContainsKey(mutexName))
        {
            mutexes.Add(mutexName, ownerName);
        }
        else
        {
            mutexes[mutexName] = ownerName;
        }
    }

    public static void WriteTo(ES2Writer w, string key)
    {
        w.Write(mutexes, key);
    }

    public static void ReadFrom(ES2Reader r, string key)
    {
        // Replaces the table outright, so entries that are not in the saved data are dropped.
        mutexes = r.ReadDictionary<string, string>(key);
    }
}
}
