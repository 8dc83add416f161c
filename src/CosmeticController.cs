/*
 * Builds the cosmetics shop screen. For every water, glass and pencil defined in Cosmetics it
 * instantiates a row from a prefab under its panel and initialises the row with the item's id.
 * Each row's onClick and onDurationEnded events are wired to ResetStates. As a result, any
 * purchase, equip or expiring timed unlock makes every row re-read its state, and MainController
 * refreshes its objects. Back and OnDestroy close the scene and release the loaded assets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water
{
public class CosmeticController : SceneSingleton<CosmeticController>
{
    /// <summary>
    /// The three display states a row can show. Init in each row type picks one of them from
    /// ownership and the equipped item.
    /// </summary>
    public enum State {
        Locked, Unlocked, Equipped
    }

    /// <summary>
    /// These lists keep the rows that ResetStates re-initialises. They are filled only in Start, so
    /// ResetStates must not run before Start.
    /// </summary>
    private List<CosmeticWaterItem> waterItems;
    private List<CosmeticGlassItem> glassItems;
    private List<CosmeticPencilItem> pencilItems;

    public RectTransform panelWater;
    public GameObject waterPrefab;
    public RectTransform panelGlass;
    public GameObject glassPrefab;
    public RectTransform panelPencil;
    public GameObject pencilPrefab;

    private void Start()
    {
        PanelFade.Hide();

        waterItems = new List<CosmeticWaterItem>();
        glassItems = new List<CosmeticGlassItem>();
        pencilItems = new List<CosmeticPencilItem>();

        for (int i = 0; i < Cosmetics.allWaters.Length; i++)
        {
            CosmeticWater water = Cosmetics.allWaters[i];
            // The prefab may sit inactive in the scene, so each clone is switched on explicitly
            // after Init.
            CosmeticWaterItem waterItem = Instantiate(waterPrefab, panelWater).GetComponent<CosmeticWaterItem>();
            waterItem.Init(water.id);
            waterItem.gameObject.SetActive(true);
            
            // Both events go to ResetStates because equipping one item changes the state shown by
            // another, for example the row that was equipped before must drop back to Unlocked.
            waterItem.onClick.AddListener(ResetStates);
            waterItem.onDurationEnded.AddListener(ResetStates);
            
            waterItems.Add(waterItem);
        }

        
        for (int i = 0; i < Cosmetics.allGlasses.Length; i++)
        {
            CosmeticGlass glass = Cosmetics.allGlasses[i];
            CosmeticGlassItem glassItem = Instantiate(glassPrefab, panelGlass).GetComponent<CosmeticGlassItem>();
            glassItem.Init(glass.id);
            glassItem.gameObject.SetActive(true);

            glassItem.onClick.AddListener(ResetStates);
            glassItem.onDurationEnded.AddListener(ResetStates);
            
            glassItems.Add(glassItem);
        }

        
        for (int i = 0; i < Cosmetics.allPencils.Length; i++)
        {
            CosmeticPencil pencil = Cosmetics.allPencils[i];
            CosmeticPencilItem pencilItem = Instantiate(pencilPrefab, panelPencil).GetComponent<CosmeticPencilItem>();
            pencilItem.Init(pencil.id);
            pencilItem.gameObject.SetActive(true);

            pencilItem.onClick.AddListener(ResetStates);
            pencilItem.onDurationEnded.AddListener(ResetStates);
            
            pencilItems.Add(pencilItem);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Frees the sprites the rows loaded through Resources.Load once the scene is gone.
        Resources.UnloadUnusedAssets();
    }

    public void ResetStates()
    {
        for (int i = 0; i < waterItems.Count; i++)
        {
            // Calling Init again with the row's own id re-reads ownership, the equipped item and
            // the timed-unlock duration.
            waterItems[i].Init(waterItems[i].id);
        }
        
        for (int i = 0; i < glassItems.Count; i++)
        {
            glassItems[i].Init(glassItems[i].id);
        }

        for (int i = 0; i < pencilItems.Count; i++)
        {
            pencilItems[i].Init(pencilItems[i].id);
        }

        MainController.Instance.UpdateObjects();
    }

    public void Back()
    {
        PanelFade.Show(() => {
            // The overlay is hidden at once in the callback, so the fade only covers the unload
            // and does not stay up over the main scene.
            PanelFade.Hide();
            SceneManager.UnloadSceneAsync("Cosmetic");
            MainController.Instance.UpdateObjects();
        });
    }
}

}
