/*
 * Shows a notice panel on the book scene until the player dismisses it once, remembered through a
 * PlayerPrefs key.
 */
using System;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;
using Object = UnityEngine.Object;

public class LunchBook : MonoBehaviour
{
    private Manager _manager;
    public string contentPath;
    public GameObject sorryPnl;

    private void Awake()
    {
        // Visible while the "first" key is absent. CloseSorryPnl sets it, so later launches skip
        // the panel.
        sorryPnl.SetActive(!PlayerPrefs.HasKey("first"));
        _manager = FindObjectOfType<Manager>();
    }

    private void Start()
    {
    }

    public void CloseSorryPnl()
    {
        PlayerPrefs.SetInt("first",1);
        sorryPnl.SetActive(false);
    }
}
