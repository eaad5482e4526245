/*
 * At start, fills a grid of XBornNumber by ZBornNumber boxes under this object, each with a random
 * height and a random material.
 */
using UnityEngine;

public class CityBorn : MonoBehaviour
{

    public int XBornNumber;
    public int ZBornNumber;
    public GameObject BoxPrefab;
    public Material[] CityMaterials;
    private GameObject NewBox;

    void Start()
    {
        BornBox();
    }

    private void BornBox()
    {
        for (int x = 0; x < XBornNumber; x++)
        {
            for (int z = 0; z < ZBornNumber; z++)
            {
                //生成
                NewBox = Instantiate(BoxPrefab);
                NewBox.transform.SetParent(transform);
                //改变大小
                NewBox.transform.localScale = new Vector3(1, Random.Range(1f, 15f), 1);
                //改变位置
                NewBox.transform.localPosition = new Vector3(-1.8f + x * 0.5f, 0, -110 + z * 5);

                //改变材质
                NewBox.transform.GetChild(0).GetComponent<MeshRenderer>().material = CityMaterials[Random.Range(0, CityMaterials.Length)];
            }
        }
    }
}
