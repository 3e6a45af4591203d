/*
 * Fills a facility info popup. Init looks up a facility by id and sets the title. It then grows or
 * shrinks a list of instantiated rows to one per child entry, and writes each row's level, icon
 * and bonus percentage. Rows persist between calls, so reopening with another id only creates or
 * destroys the difference.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.UI;
using Core.Utilities;


public class Popup_Info : MonoBehaviour
{
    public Text TitleText;

    public Transform Container;

    public GameObject Info_item_prefab;

    List<GameObject> _containerList;

    void Start()
    {
        // Init can run before Start, so both create the list lazily.
        if (_containerList==null)
            _containerList = new List<GameObject>();
    }

    public void Init(int id)
    {
        FacilityData data = GameConfigManager.instance.GetFacilityById(id);

        TitleText.text = data.name;
        if (_containerList==null)
        {
            _containerList = new List<GameObject>();
        }
        // With 5 children and 3 rows, sub = 2 and two rows are added. With 2 children and 3 rows,
        // sub = −1 and one row is removed.
        int sub = data.children.Length - _containerList.Count;

        if (sub > 0)
        {
            for (int i = 0; i < sub; i++)
            {
                GameObject go = Instantiate(Info_item_prefab, Container);
                _containerList.Add(go);
            }
        }
        else
        {
            // Removes from the tail, so the remaining rows keep their order and row i matches
            // child i in the fill loop.
            for (int i = Mathf.Abs(sub); i > 0;i--)
            {
                GameObject go = _containerList[_containerList.Count-1];
                _containerList.Remove(go);
                Destroy(go);
            }
        }
        for (int i=0;i<data.children.Length;i++)
        {
            FacilityChild child = data.children[i];
            // Relies on the list now holding exactly data.children.Length rows.
            GameObject go = _containerList[i];

            go.transform.Find("title").GetComponent<Text>().text = child.minLv.ToString();
            Image image = go.transform.Find("Icon_bg").Find("Icon").GetComponent<Image>();
            Sprite sp=null;
            // Scene index 2 first tries its own sprite folder and falls back to the shared folder
            // when no sprite exists at that path.
            if (GameConfigNew.CurSceneIndex == 2)
            {
                sp = Resources.Load<Sprite>("Sprites/FacilityChildren2/child_" + id + "/" + i);
                if (!sp)
                {
                    sp = Resources.Load<Sprite>("Sprites/FacilityChildren/child_" + id + "/" + i);
                }
            }
            else
            {
                sp = Resources.Load<Sprite>("Sprites/FacilityChildren/child_" + id + "/" + i);
            }
            image.sprite = sp;
                
            // add is a fraction: 0.25 displays as "+25%".
            go.transform.Find("add").Find("add_text").GetComponent<Text>().text ="+" + child.add * 100 + "%";  
        }

    }
}
