using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TerminalToolManager : MonoBehaviour
{
    private readonly Dictionary<int, Terminal> terminals = new Dictionary<int, Terminal>();

    public GameObject tilePrefab;
    private Transform root;

    private bool terminalsToggled;


    void Start()
    {
        root = new GameObject("Terminals").transform;
        // Replaces any assigned prefab with an empty object; CreateTile adds the sprite renderer
        // to each copy.
        tilePrefab = new GameObject("TerminalTile");
        terminals.Add(0, new Terminal());
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
        {
            Vector2 mousePos = Singleton<CameraController>.Instance.GetMousePostionSnapped(20, new Vector2(0.5f, 0.5f));

            if (!terminals[0].positions.Contains(mousePos))
            {
                terminals[0].positions.Add(mousePos);
            }

            CreateTile(mousePos);
        }
        else if (Input.GetMouseButtonDown(1))
        {
            terminals[0].positions.Remove(Singleton<CameraController>.Instance.GetMousePostionSnapped(20, new Vector2(0.5f, 0.5f)));
            // Redraws with the current setting, so after a removal the tiles are rebuilt if shown
            // and only cleared if hidden.
            ToggleTerminals(terminalsToggled);
        }
        else if (Input.GetKeyDown(KeyCode.I))
        {
            ToggleTerminals(!terminalsToggled);
        }
    }

    public void ToggleTerminals(bool value)
    {
        terminalsToggled = value;

        //Remove old objs
        for (int i = 0; i < root.childCount; i++)
        {
            // Destroy is deferred until later in the frame, so childCount does not shrink during
            // this loop and each child is visited.
            Destroy(root.GetChild(i).gameObject);
        }

        if (value)
        {
            Terminal[] values = terminals.Values.ToArray();

            for (int i = 0; i < values.Length; i++)
            {
                for (int j = 0; j < values[i].positions.Count; j++)
                {
                    CreateTile(values[i].positions[j]);
                }
            }
        }
    }

    private void CreateTile(Vector2 position)
    {
        SpriteRenderer tile = Instantiate(tilePrefab, root).AddComponent<SpriteRenderer>();
        tile.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.genericSquare;
        tile.color = Utils.Opacity(Color.magenta, 0.5f);
        tile.sortingLayerName = Utils.belowObjectsLayer;
        tile.transform.localScale = Vector3.one * 40.5f;
        tile.transform.position = position;
    }

}

public class Terminal
{
    public int id;
    public List<Vector2> positions = new List<Vector2>();
}
