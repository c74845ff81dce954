/*
 * Formats large numbers with a short suffix taken from the LargeNumberSuffixList text resource,
 * one suffix per line, which is loaded on first use and cached. The number's digit count picks one
 * suffix per power of 1000. Values past the end of the list switch to scientific notation.
 */
using UnityEngine;

public static class NumberStringGenerator
{
    static string[] m_Suffixes;

    public static string GetString(double number)
    {
        if (m_Suffixes == null)
        {
            TextAsset suffixList = Resources.Load("LargeNumberSuffixList") as TextAsset;

            m_Suffixes = suffixList.text.Split("\n"[0]);
        }

        // Example: 1234567 has 7 digits, so suffixIndex is 2 and newNum is 1.234567, giving "1.23"
        // plus the third suffix; 999 gives index 0 and "999" plus the first.
        int numSize = (int)System.Math.Floor(System.Math.Log10(number) + 1);
        int suffixIndex = (numSize - 1) / 3;

        double newNum = number / System.Math.Pow(1000, suffixIndex);

        // Values that round to zero return "0" before any suffix is looked up.
        if (System.Math.Round(number) == 0)
        {
            return "0";
        }
        else
        {
            if (suffixIndex >= m_Suffixes.Length)
            {
                // Example: a 40-digit number beyond the list gives its leading digits as d.dd
                // followed by "e39".
                return (number / System.Math.Pow(10, numSize - 1)).ToString("F2") + "e" + (numSize - 1).ToString();
            }
            else if (suffixIndex < 1)
            {
                return newNum.ToString("F0") + m_Suffixes[suffixIndex];
            }
            else
            {
                return newNum.ToString("F2") + m_Suffixes[suffixIndex];
            }
        }
    }

    public static string GetStringWithDecimals(double number)
    {
        // Whole numbers go through GetString, so only values with a fraction show a decimal below
        // 1000.
        if (number == System.Math.Round(number))
        {
            return GetString(number);
        }
        if (m_Suffixes == null)
        {
            TextAsset suffixList = Resources.Load("LargeNumberSuffixList") as TextAsset;

            m_Suffixes = suffixList.text.Split("\n"[0]);
        }

        int numSize = (int)System.Math.Floor(System.Math.Log10(number) + 1);
        int suffixIndex = (numSize - 1) / 3;

        double newNum = number / System.Math.Pow(1000, suffixIndex);

        // Values under one keep one decimal, e.g. 0.3 gives "0.3".
        if (System.Math.Floor(number) == 0)
        {
            return number.ToString("F1");
        }
        else
        {
            if (suffixIndex >= m_Suffixes.Length)
            {
                return (number / System.Math.Pow(10, numSize - 1)).ToString("F2") + "e" + (numSize - 1).ToString();
            }
            else if (suffixIndex < 1)
            {
                // Example: 12.5 gives "12.5" plus the first suffix.
                return newNum.ToString("F1") + m_Suffixes[suffixIndex];
            }
            else
            {
                return newNum.ToString("F2") + m_Suffixes[suffixIndex];
            }
        }
    }
}
