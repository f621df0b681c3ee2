/*
 * Pairs a model name with its lobby object and makes the object tappable: the first child
 * BoxCollider is enabled and shrunk to 60%, and Animate3D is made interactable.
 */
using UnityEngine;
public class LobbyCreature 
{
    public string model;
    public GameObject goCreature;
    public LobbyCreature(string m, GameObject g)
    {
        model = m;
        goCreature = g;

        BoxCollider boxCollider = g.GetComponentInChildren<BoxCollider>();
        if (boxCollider != null)
        {
            boxCollider.enabled = true;
            boxCollider.size = boxCollider.size * 0.6f;
        }

        Animate3D ani3d = g.GetComponentInChildren<Animate3D>();
        if (ani3d != null)
        {
            ani3d.interactable = true;
        }
    }
}
