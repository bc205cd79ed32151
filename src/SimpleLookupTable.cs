/*
 * Precomputes a 1024-entry table of a piecewise linear function on [0, 1] from key-value pairs, so
 * each later lookup is a single array read. Pairs are added first, Calculate fills the table, and
 * GetValue reads it. Reads made before Calculate return 0.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * SimpleLookupTable represents a linear look up table, where we can approximate some 
 * non linear functions. We just add value-key pairs (f(key) = value), like f(0.1)=20,
 * f(0.45) = 34, and the look up table will approximate all other values based on these keys
 * for a given function. Values that are not equal to any other values previously added, return 0;
 * For example, if your table has only f(0.0) = 0 and f(1.0) = 1 then the function f(key) = key
 * is defined by our table;
 * 
 * Keys Range: [0.0, 1.0];
 */
public class SimpleLookupTable {
    public enum InterpolationMethod {
        LINEAR
    };

    private const int TABLE_SIZE = 1024;
    private Dictionary<float, float> m_pairs;
    private float[] m_lookupTable = new float[TABLE_SIZE];

    public SimpleLookupTable() {
        m_pairs = new Dictionary<float, float>();
    }

    public void AddPair(float key, float val) {
        if (key < 0 || key > 1.0f) {
            Debug.Log("SimpleLookupTable::AddPair(key, val) - key must greater than 0.0 and less than 1.0f\n");
            return;
        }

        // A repeated key keeps its first value, which also lets caller-supplied values at 0 and 1
        // win over the defaults that Calculate adds.
        if (!m_pairs.ContainsKey(key)) {
            m_pairs[key] = val;
        }
    }

    public void Calculate(InterpolationMethod mode) {
        AddPair(0.0f, 0.0f);
        AddPair(1.0f, 0.0f);

        List<KeyValuePair<float, float>> sortedPairs = new List<KeyValuePair<float, float>>(m_pairs);
        sortedPairs.Sort((a, b) => a.Key.CompareTo(b.Key));
        List<KeyValuePair<float, float>>.Enumerator e = sortedPairs.GetEnumerator();

        e.MoveNext();
        KeyValuePair<float, float> pair = e.Current;
        // Pairs are taken in ascending key order, and the slots strictly between consecutive keys
        // are interpolated. Between (0.25, 10) and (0.5, 20), slot 384 gets 10 + 40 × (0.375 −
        // 0.25) = 15.
        int prevKey = -1;
        while (e.MoveNext()) {
            KeyValuePair<float, float> currentPair = e.Current;
            int currentKey = (int)(currentPair.Key * TABLE_SIZE);

            while((++prevKey) < currentKey) {
                m_lookupTable[prevKey] = pair.Value + (currentPair.Value - pair.Value) / (currentPair.Key - pair.Key) * (((float)prevKey) / TABLE_SIZE - pair.Key);

            }

            // A key of 1.0 maps to slot 1024, which is past the end, so it is not written; slot
            // 1023 is the last one filled.
            if (currentKey < TABLE_SIZE) {
                m_lookupTable[currentKey] = currentPair.Value;
            }

            pair = currentPair;
        }
    }

    public float GetValue(float key) {
        if (key < 0 || key > 1.0f) {
            Debug.Log("SimpleLookupTable supports only tables with keys from interval [0.0, 1.0] " + key);
            return 0.0f;
        }

        // Key 1.0 would index 1024 and is clamped to 1023. Out-of-range keys are logged and return
        // 0.
        int index = (int)(key * TABLE_SIZE);
        index = Mathf.Min(index, TABLE_SIZE - 1);
        index = Mathf.Max(index, 0);

        return m_lookupTable[index];
    }
}
