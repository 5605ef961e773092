/*
 * Holds rune sprites as an asset and looks them up: bodies and raw-rune symbols by rarity index,
 * level marks by level index, and symbols by matching a rune id in a list. Every lookup returns
 * null, rather than throwing, when an index is out of range or no id matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Rune art: bodies and raw-rune symbols by rarity, symbols by rune id, level marks by level,
    /// and the rarity stars.
    /// </summary>
    public class RuneImageObject : ScriptableObject
    {
        [Serializable]
        public class RuneSymbol
        {
            public int runeId;
            public Sprite symbol;
        }

        public Sprite[] RuneBodies = new Sprite[0];
        public Sprite[] RawRuneSymbols = new Sprite[0];
        public Sprite[] RuneLevels = new Sprite[0];
        public List<RuneSymbol> RuneSymbols = new List<RuneSymbol>();
        public Sprite RarityStarActive;
        public Sprite RarityStarInactive;

        public Sprite GetRuneBodyImgFromRarity(int rarity)
        {
            return At(RuneBodies, rarity);
        }

        public Sprite GetRawRuneSymbolFromRarity(int rarity)
        {
            return At(RawRuneSymbols, rarity);
        }

        public Sprite GetRuneLevelImgFromLevel(int level)
        {
            return At(RuneLevels, level);
        }

        public Sprite GetRuneSymbolFromRuneId(int runeId)
        {
            // Find scans in list order, so if two entries share a rune id the first one wins.
            RuneSymbol found = RuneSymbols.Find(x => x.runeId == runeId);
            return found == null ? null : found.symbol;
        }

        private static Sprite At(Sprite[] sprites, int index)
        {
            // Rarity 0 picks element 0; with three sprites, index 3 or any negative index gives
            // null.
            return index >= 0 && index < sprites.Length ? sprites[index] : null;
        }
    }
}
