/*
 * Keeps one option object under content for each download and reuses them between calls. Set
 * updates existing options in place, instantiates new ones from optionTemplate when there are more
 * downloads than options, and destroys the extra ones when there are fewer. Each option's callback
 * passes its own index to the shared action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.Pixabay
{
    internal class CellContext : MonoBehaviour, ICellContext
    {
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private GameObject optionTemplate;

        private readonly List<GameObject> options = new List<GameObject>();

        public void Set(IEnumerable<IDownloadData> downloads, Action<int> action)
        {
            IDownloadData[] asArray = downloads.ToArray();
            int i;
            for (i = 0; i < asArray.Length; i++)
            {
                // Copied on each pass so each lambda captures its own index instead of the loop
                // variable's final value.
                int optionIndex = i;
                if (options.Count > i)
                {
                    ICellContextOption option = options[i].GetComponent<ICellContextOption>();
                    option.Set(asArray[i].Name, () => action(optionIndex));
                }
                else
                {
                    // Passing false places the copy relative to content instead of keeping the
                    // template's world position.
                    GameObject newOptionGo = Instantiate(optionTemplate, content, false);
                    // New copies are activated whatever the template's own active state is.
                    newOptionGo.SetActive(true);
                    ICellContextOption option = newOptionGo.GetComponent<ICellContextOption>();
                    options.Add(newOptionGo);

                    option.Set(asArray[i].Name, () => action(optionIndex));
                }
            }

            // With 5 options and 3 downloads, i is 3 after the first loop, so options 3 and 4 are
            // destroyed and RemoveRange(3, 2) drops their entries.
            if (asArray.Length < options.Count)
            {
                for (; i < options.Count; i++)
                {
                    Destroy(options[i]);
                }
                options.RemoveRange(asArray.Length, options.Count - asArray.Length);
            }
        }
    }
}
