/*
 * Draws debug marks, labels and lines with Vectrosity VectorLines and keeps them in one static
 * dictionary keyed by name. Each kind builds its key from the given name behind a shared
 * "VectorCanvas3D/" prefix, so the Get methods find what the drawing methods stored. Positions are
 * taken as game coordinates by default and mapped to world space through Global before drawing.
 * Most drawing and clearing methods carry Conditional("FALSE"), so calls to them are removed at
 * compile time unless that symbol is defined where they are called; SimpleLine2, DeleteSimpleText
 * and the getters have no such attribute.
 */
using UnityEngine;
using System;

using Vectrosity;
using System.Collections.Generic;
using System.Diagnostics;

public class VectrosityUtils : MonoBehaviour
{
    /// <summary>
    /// Shared by all callers for the life of the program; storing a new line under an existing key
    /// replaces the dictionary entry.
    /// </summary>
    public static Dictionary<string, VectorLine> simpleLines = new Dictionary<string, VectorLine>();

    [Conditional("FALSE")]
    private static void DeleteSimpleLineByKey(string key)
    {
        VectorLine line;
        // TryGetValue leaves line null for an unknown key, so deleting a missing key does nothing.
        simpleLines.TryGetValue(key, out line);
        if (line != null)
        {
            VectorLine.Destroy(ref line);
            simpleLines.Remove(key);
        }
    }

    [Conditional("FALSE")]
    public static void ClearSimpleLines()
    {
        // Destroys each stored line through a snapshot of the keys, then empties the dictionary in
        // one step.
        string[] keys = new string[simpleLines.Keys.Count];
        simpleLines.Keys.CopyTo(keys, 0);
        foreach (string key in keys)
        {
            VectorLine line;
            simpleLines.TryGetValue(key, out line);
            VectorLine.Destroy(ref line);
        }
        simpleLines.Clear();
    }

    #region Simple Mark
    /// <summary>
    /// Marks put the bare name after the prefix and their labels add "_text", so a mark called a
    /// stores "VectorCanvas3D/a" and "VectorCanvas3D/a_text".
    /// </summary>
    private static string MarkKey(string name)
    {
        return "VectorCanvas3D/" + name;
    }

    private static string MarkTextKey(string name)
    {
        return MarkKey(name) + "_text";
    }

    [Conditional("FALSE")]
    public static void SimpleMark(
        string name, Vector3 pos, string text, Color c,
        float size = 1, bool isGamePos = true)
    {
        if (isGamePos)
        {
            pos = Global._.MapGameToWorldSpace(pos);
        }

        float halfSize = size * 0.5f;

        string cubekey = MarkKey(name);
        // Six points in pairs along the x, y and z axes through pos; with size 1, halfSize is 0.5
        // and each pair runs from pos minus 0.5 to pos plus 0.5 on its axis.
        VectorLine cubeline = new VectorLine(
            cubekey, new[] {
                pos + new Vector3(-halfSize, 0, 0),
                pos + new Vector3(halfSize, 0, 0),
                pos + new Vector3(0, halfSize, 0),
                pos + new Vector3(0, -halfSize, 0),
                pos + new Vector3(0, 0, -halfSize),
                pos + new Vector3(0, 0, halfSize),
            }, null, 0.3f);
        cubeline.color = c;
        cubeline.Draw3DAuto();

        simpleLines[cubekey] = cubeline;


        // The label is made only for non-empty text and sits 0.6 along x and 0.2 along y from the
        // mark's centre.
        if (!String.IsNullOrEmpty(text))
        {
            string textkey = MarkTextKey(name);
            VectorLine textline = new VectorLine(
                textkey, new List<Vector3>(), null,
                0.2f);
            textline.color = c;
            textline.MakeText(text, pos + new Vector3(0.6f, 0.2f, 0), 0.2f);
            textline.Draw3DAuto();

            simpleLines[textkey] = textline;
        }
    }

    public static VectorLine GetSimpleMark(string name)
    {
        VectorLine line;
        simpleLines.TryGetValue(MarkKey(name), out line);
        return line;
    }

    public static VectorLine GetSimpleMarkText(string name)
    {
        VectorLine line;
        simpleLines.TryGetValue(MarkTextKey(name), out line);
        return line;
    }

    [Conditional("FALSE")]
    public static void DeleteSimpleMark(string name)
    {
    }
    #endregion


    #region Simple Text
    private static string TextKey(string name)
    {
        return "VectorCanvas3D/" + "text" + "-" + name;
    }

    [Conditional("FALSE")]
    public static void SimpleText(
        string name, Vector3 pos, string text, Color c,
        float time = 0, bool isGamePos = true)
    {
        if (isGamePos)
        {
            pos = Global._.MapGameToWorldSpace(pos);
        }

        string textkey = TextKey(name);

        // Destroys any scene object found at the key's path before making the new label.
        UnityEngine.Object.Destroy(GameObject.Find(textkey));
        VectorLine textline = new VectorLine(
            textkey, new List<Vector3>(), null,
            0.4f);
        textline.MakeText(text, pos + new Vector3(0, 0.2f, 0), 0.4f);
        textline.Draw3D();

        // With a non-zero time, the object found at the key is destroyed again after that many
        // seconds.
        if (time != 0)
        {
            UnityEngine.Object.Destroy(GameObject.Find(textkey), time);
        }
    }

    public static VectorLine GetSimpleText(string name)
    {
        VectorLine line;
        simpleLines.TryGetValue(TextKey(name), out line);
        return line;
    }

    public static void DeleteSimpleText(string name)
    {
        string textkey = TextKey(name);
        UnityEngine.Object.Destroy(GameObject.Find(textkey));
    }
    #endregion

    #region Simple Line
    private static string LineKey(string name)
    {
        return "VectorCanvas3D/" + "line" + "-" + name;
    }

    [Conditional("FALSE")]
    public static void SimpleLine(
        string name, Vector3 pos1, Vector3 pos2, Color c,
        bool isGamePos1 = true, bool isGamePos2 = true)
    {
        if (isGamePos1)
        {
            pos1 = Global._.MapGameToWorldSpace(pos1);
        }

        if (isGamePos2)
        {
            pos2 = Global._.MapGameToWorldSpace(pos2);
        }

        DeleteSimpleLine(name);
        string key = LineKey(name);
        VectorLine line = new VectorLine(
            key, new[] { pos1, pos2, pos1, pos1 + Vector3x.Y / 10 }, null, 1f);
        line.color = c;
        line.Draw3DAuto();

        simpleLines[key] = line;
    }

    public static void SimpleLine2(
        string name, Vector3 pos1, Vector3 pos2, Color c,
        bool isGamePos1 = true, bool isGamePos2 = true)
    {
        if (isGamePos1)
        {
            pos1 = Global._.MapGameToWorldSpace(pos1);
        }

        if (isGamePos2)
        {
            pos2 = Global._.MapGameToWorldSpace(pos2);
        }

        DeleteSimpleLine(name);
        string key = LineKey(name);
        // Only the single segment, with no tick at pos1.
        VectorLine line = new VectorLine(key, new[] { pos1, pos2 }, null, 1f);
        line.color = c;
        line.Draw3DAuto();

        simpleLines[key] = line;
    }

    [Conditional("FALSE")]
    public static void AddSimpleLineSegment(
        string name, Vector3 pos1, Vector3 pos2,
        bool isGamePos1 = true, bool isGamePos2 = true)
    {
        if (isGamePos1)
        {
            pos1 = Global._.MapGameToWorldSpace(pos1);
        }

        if (isGamePos2)
        {
            pos2 = Global._.MapGameToWorldSpace(pos2);
        }

        // The indexer throws KeyNotFoundException when nothing is stored under this name, so a
        // line must already exist; the new pair is appended to its points.
        var line = simpleLines[LineKey(name)];
        line.points3.Add(pos1);
        line.points3.Add(pos2);
    }

    public static VectorLine GetSimpleLine(string name)
    {
        VectorLine line;
        simpleLines.TryGetValue(LineKey(name), out line);
        return line;
    }

    public static void DeleteSimpleLine(string name)
    {
    }
    #endregion
}
