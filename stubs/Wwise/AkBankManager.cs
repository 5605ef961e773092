// Stand-in for AkBankManager (Wwise Unity integration): keeps which sound banks are loaded and how often.
using System.Collections.Generic;

public static class AkBankManager
{
    public static readonly Dictionary<string, int> LoadedBanks = new Dictionary<string, int>();

    public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank)
    {
        LoadedBanks.TryGetValue(name, out int count);
        LoadedBanks[name] = count + 1;
    }

    public static void UnloadBank(string name)
    {
        if (LoadedBanks.TryGetValue(name, out int count))
        {
            if (count > 1)
            {
                LoadedBanks[name] = count - 1;
            }
            else
            {
                LoadedBanks.Remove(name);
            }
        }
    }
}
