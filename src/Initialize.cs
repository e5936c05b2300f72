/*
 * Boots the app. Awake makes sure a Loader exists, and Start hooks the upgrade check and starts
 * it. Once the upgrade completes, the project gallery scene loads after two seconds.
 */
using System.Collections;
using UnityEngine;

public class Initialize : MonoBehaviour
{
    [SerializeField]
    private UpgradeManager upgrademanager;

    public void Awake()
    {
        if (FindObjectOfType<Loader>() == false)
        {
            Instantiate(Resources.Load("Prefabs/Loader"));
        }
    }

	private void Start()
	{
        FontList.Instance.Initilize();
        // Subscribing before CheckVerison means a completion raised during that call is still
        // caught.
        upgrademanager.onUpgradeComplete += StartApplication;
        upgrademanager.CheckVerison();
    }

    /// <summary>
    /// Start application
    /// </summary>
    private void StartApplication()
	{
		StartCoroutine(StartApp());
	}

	private IEnumerator StartApp()
	{
		yield return new WaitForSeconds(2f);
		Loader.instance.LoadScene(Constants.PROJECT_GALERY);
	}
}
