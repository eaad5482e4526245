/*
 * Loads "SampleScene" asynchronously from a coroutine and shows the operation's 0-to-1 progress on
 * a fill image every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadScene : MonoBehaviour
{
    Image Fill;                 //进度条

    AsyncOperation Async;       //场景异步对象

    void Start()
    {
        Fill = transform.Find("LoadBG/Load").GetComponent<Image>();

        StartCoroutine("Load");   
    }

    void Update()
    {
        // Async is already set before the first Update, because the coroutine runs synchronously
        // up to its first yield.
        Fill.fillAmount = Async.progress;   //进度条的进度数值就对应异步对象progress属性的数值
    }

    IEnumerator Load()
    {
        Async = SceneManager.LoadSceneAsync("SampleScene");   //定义场景异步对象

    

        yield return Async;
    }


}
