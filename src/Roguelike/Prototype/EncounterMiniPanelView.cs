/*
 * Fills a small encounter panel with a label and a row of activity icons joined by arrows, each
 * cloned from an inactive template.
 */
using System.Collections;
using System.Collections.Generic;
using BeastBreaker.AssetManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Roguelike.Prototype
{
  public class EncounterMiniPanelView : MonoBehaviour
  {
    [SerializeField] TMP_Text label;
    [SerializeField] Transform activityArea;
    [SerializeField] ActivityIconView templateActivityIcon;
    [SerializeField] Transform templateArrow;

    public void SetLabel(string text)
    {
      label.text = text;
    }

    public void SetActivities(IEnumerable<ActivityData> activities)
    {
      templateActivityIcon.gameObject.SetActive(false);
      templateArrow.gameObject.SetActive(false);

      // The templates are deactivated first, so only active children, which are clones from an
      // earlier call, are destroyed here.
      foreach (Transform child in activityArea)
      {
        if (child.gameObject.activeSelf)
          Destroy(child.gameObject);
      }

      // An arrow goes before every icon except the first: three activities give three icons and
      // two arrows.
      bool first = true;
      foreach (var activity in activities)
      {
        if (!first)
          Instantiate(templateArrow, activityArea).gameObject.SetActive(true);

        var iconView = Instantiate(templateActivityIcon, activityArea);
        iconView.SetActivity(activity);
        iconView.gameObject.SetActive(true);

        first = false;
      }
    }
  }
}
