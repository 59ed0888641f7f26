/*
 * Plain record pairing a blend shape's name and index with its values.
 */
using UnityEngine;

public class blendshapeDb
{
    public string name;
    public int index;
    public bool flag;
    public float weight;
    public float degree;
    public float speed;
    public float diff;
}
