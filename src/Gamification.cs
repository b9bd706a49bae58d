using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ElementData
{
    public string cat;
    public float[] weight;
    public float[] price;
    public bool isSingle;
}

public class ElementPack
{
    public string name;   // Name of element
    /// <summary>
    /// A float so that half counts such as 0.5 can be stored.
    /// </summary>
    public float count;   // Number of elements, can be x0.5
    /// <summary>
    /// -1 means no size is set.
    /// </summary>
    public int size = -1; // Voronoi z size
}

public class Article
{
    public List<ElementPack> elPacks;
    public bool isSingle;
}
