using System.Collections.Generic;
using UnityEngine;
using SelbeRio.GameUtil;

/// <summary>
/// Randomizer rule over the index range min..max that may let an already asked index through again,
/// based on referenceList entries.
/// </summary>
public class WordRandomRule : IRandomizerRule<int>
{
    private int nrLeft, initialNrLeft, lastBlock;
    private List<int> asked = new List<int>();
    private List<string> referenceList;
    private float badLuckStep, badLuckFloat;
    private string lastSelection;

    public WordRandomRule(int min, int max, List<string> referenceList, float badLuckStep)
    {
        // Inclusive range, so min 0 and max 4 give 5 numbers left.
        nrLeft = max - min + 1;
        this.referenceList = referenceList;
        initialNrLeft = nrLeft;
        this.badLuckStep = badLuckStep;
    }

    public virtual void Reset()
    {
        asked = new List<int>();
        nrLeft = initialNrLeft;
    }

    /// <summary>
    /// Check if the number has already been selected. After a repeated
    /// selection, while referenceList holds elements other than the last
    /// selected one, the number may randomly be reported as not blocked.
    /// </summary>
    /// <param name="arg">Number to check if already selected.</param>
    /// <returns> Wether the number is treated as already selected.</returns>
    public bool IsBlocked(int arg)
    {
        // Only zero right after a selection whose string differed from the one before it, or
        // before any selection.
        if (badLuckFloat == 0)
        {
            return asked.Contains(arg);
        }

        int trueCount = 0;
        foreach (string elem in referenceList)
        {
            if (elem != lastSelection)
                ++trueCount;
        }

        if (trueCount == 0)
        {
            return asked.Contains(arg);
        }

        // The chance is the fixed badLuckStep; badLuckFloat only decides whether the roll happens
        // at all.
        if (UnityEngine.Random.Range(0.0f, 1.0f) <= badLuckStep)
        {
            return false;
        }

        return asked.Contains(arg);
    }

    public void addBlock(int arg)
    {
        // Duplicates are ignored, so nrLeft drops once per distinct index.
        if (asked.Contains(arg)) return;
        // arg must be a valid index into referenceList.
        if (referenceList[arg] != lastSelection)
        {
            badLuckFloat = 0.0f;
        }
        else
        {
            // Grows by badLuckStep for each selection repeating the previous string.
            badLuckFloat += badLuckStep;
        }

        lastSelection = referenceList[arg];
        asked.Add(arg);
        nrLeft--;
        lastBlock = arg;
    }

    public int getLastBlock()
    {
        return lastBlock;
    }

    public int getNumbersLeft()
    {
        return nrLeft;
    }

    public void removeBlock(int arg)
    {
        // nrLeft is raised even when arg was not blocked, so it can exceed the range size.
        asked.Remove(arg);
        nrLeft++;
    }

    public bool hasNumbersLeft()
    {
        return nrLeft > 0;
    }
}
