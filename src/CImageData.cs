/*
 * Plain data holders for an image: id, name, texture, UV rect, load flag, size, cx, cy and
 * per-frame UV rects.
 */
using System.Security;
using Mono.Xml;
using UnityEngine;

public class CFrame
{
    public Rect uv;
}

public class CImageData
{
    public int id;
    public string name;
    public Texture tex;
    public Rect uv;
    public float frameT;
    public CFrame[] frame;

    public bool isLoad;
    public float width;
    public float height;
    public float cx, cy;
}
