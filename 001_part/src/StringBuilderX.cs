/*
 * Appends unsigned integers to text without building temporary strings. Digits are written into
 * the shared staticCharArray and then copied into the active builder. The constructor reserves
 * capacity in two builders and points builder at the first one; GetString then yields the
 * accumulated text.
 */
using UnityEngine;
using System;
using System.Text;

public class StringBuilderX {
    /// <summary>
    /// Shared by all instances and grown by a constructor when it asks for a larger capacity, so it
    /// never shrinks.
    /// </summary>
    public static char[] staticCharArray = new char[1024];

    private StringBuilder builder1;
    private StringBuilder builder2;
    private string stringOut;

    public StringBuilder builder;

    public StringBuilderX(int capacity) {
        // Prefilled to reserve capacity characters, then emptied so they start with no content.
        builder1 = new StringBuilder(new string('X', capacity));
        builder2 = new StringBuilder(new string('X', capacity));
        builder1.Length = 0;
        builder2.Length = 0;
        stringOut = new string(' ', capacity);

        if (capacity > staticCharArray.Length) {
            staticCharArray = new char[capacity];
        }

        builder = builder1;
    }

    /// <summary>
    /// A uint has at most 10 digits, which always fits the shared array: it starts at 1024 and
    /// never shrinks.
    /// </summary>
    public void AppendNoAlloc(uint value) {
        int n = ToCharArray(value, staticCharArray, 0);
        builder.Append(staticCharArray, 0, n);
    }

    public void AppendNoAllocZeros(uint value, int zeros) {
        int n = ToCharArrayLeadZeros(value, staticCharArray, 0, zeros);
        builder.Append(staticCharArray, 0, n);
    }

    public string GetString() {
        return builder.ToString();
    }

    /// <summary>
    /// Writes the digits least significant first, then swaps them into order in place. For example,
    /// 407 is written as '7','0','4' and then swapped to "407". Zero needs its own branch because
    /// the loop would write nothing for it. Returns the digit count.
    /// </summary>
    private static int ToCharArray(uint value, char[] buffer, int bufferIndex) {
        if (value == 0) {
            buffer[bufferIndex] = '0';
            return 1;
        }

        int i = bufferIndex;
        for (; value > 0; value /= 10) {
            buffer[i++] = (char)('0' + value % 10);
        }

        int n = i - bufferIndex;
        while (--i > bufferIndex) {
            char ch = buffer[i];
            buffer[i] = buffer[bufferIndex];
            buffer[bufferIndex++] = ch;
        }
        return n;
    }

    /// <summary>
    /// Fills exactly zeros characters at indices zeros-1 down to 0, padding with '0'. For example,
    /// 42 with zeros 5 gives "00042". It throws when the value needs more digits than that: 123456
    /// with zeros 5 leaves 1 after five divisions.
    /// </summary>
    private static int ToCharArrayLeadZeros(uint value, char[] buffer, int bufferIndex, int zeros) {
        int i = zeros - 1;
        for (; i >= 0; --i) {
            buffer[i] = (char)('0' + value % 10);
            value /= 10;
        }

        if (value > 0) {
            throw new System.Exception("insufficient digits");
        }

        return zeros;
    }
}
