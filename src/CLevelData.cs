/*
 * Record holding an id and backTexId; CLevelManager.GetById searches by id.
 */
using UnityEngine;

public class CLevelData  {
    public int id;
    public int backTexId;
}
