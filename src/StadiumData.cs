/*
 * Inspector data for a stadium: its name, the jumbo-screen material, and ad boards that pair a
 * material with its default texture.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Adboard{
  public Material Material;
  public Texture2D DefaultTex;
}

public class StadiumData : MonoBehaviour {
  public string StadiumName;
  public Material PlayerJumbo;    // apply radius material
  public List<Adboard> Adboards;
}
