using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The decals of the side of the car being edited, as a row of elements made from elementPrefab
/// in layer order (the last one on top); one of them is selected. The car's design is priced by
/// the decals it has that it did not have when it was given to the list.
/// </summary>
public class DecalsList : MonoBehaviour {
    public DecalsListElement elementPrefab;
    public float cellWidth = 120f;
    public UIButton buttonEditDecal;

    // A click on an element, once it is selected.
    public event Action onClick;

    [NonSerialized]
    public bool isChanged;

    public DecalPlacer Placer { get; set; }
    public DecalsListElement selectedDecal { get; private set; }

    CarDecalLayers layers;
    readonly List<DecalsListElement> elements = new List<DecalsListElement>();
    readonly List<CarDecalDesc> paidDecals = new List<CarDecalDesc>();

    public int Length {
        get { return elements.Count; }
    }

    public bool MayUpInLayer {
        get {
            int i = elements.IndexOf(selectedDecal);
            return i >= 0 && i < elements.Count - 1;
        }
    }

    public bool MayDownInLayer {
        get { return elements.IndexOf(selectedDecal) > 0; }
    }

    void Awake() {
        elementPrefab.gameObject.SetActive(false);
    }

    public void SetCarDecalLayers(CarDecalLayers carLayers) {
        layers = carLayers;
        paidDecals.Clear();
        for (int v = 0; v < 3; v++) {
            paidDecals.AddRange(layers.GetLayersForView(v));
        }
    }

    /// <summary>
    /// Shows the view's decals; with select, the first of them is selected.
    /// </summary>
    public void SetLayer(int layerView, bool select) {
        Clear(false);
        foreach (var desc in layers.GetLayersForView(layerView)) {
            Add(desc, elements.Count);
        }
        if (select) {
            selectedDecal = elements.Count > 0 ? elements[0] : null;
        }
    }

    public List<CarDecalDesc> GetDecals() {
        return elements.ConvertAll(e => e.decalDesc);
    }

    public Money GetPrice() {
        int premium = 0;
        for (int v = 0; v < 3; v++) {
            foreach (var desc in layers.GetLayersForView(v)) {
                if (!paidDecals.Contains(desc)) {
                    premium += DecalLibrary.instance.FindDecal(desc.packId, desc.decalId).price;
                }
            }
        }
        return new Money(0, premium);
    }

    public void AddDecal(CarDecalDesc decal) {
        selectedDecal = Add(decal, elements.Count);
        isChanged = true;
    }

    public void DuplicateSelected() {
        int i = elements.IndexOf(selectedDecal);
        if (i < 0) {
            return;
        }
        var copy = new CarDecalDesc();
        copy.CopyFrom(selectedDecal.decalDesc);
        selectedDecal = Add(copy, i + 1);
        isChanged = true;
    }

    /// <summary>
    /// The next element, or else the one before, is selected in its place.
    /// </summary>
    public void RemoveSelected() {
        int i = elements.IndexOf(selectedDecal);
        if (i < 0) {
            return;
        }
        Destroy(selectedDecal.gameObject);
        elements.RemoveAt(i);
        selectedDecal = elements.Count > 0 ? elements[Mathf.Min(i, elements.Count - 1)] : null;
        Layout();
    }

    public void UpSelected() {
        Move(1);
    }

    public void DownSelected() {
        Move(-1);
    }

    public void SelectNext() {
        Step(1);
    }

    public void SelectPrev() {
        Step(-1);
    }

    /// <summary>
    /// The elements go; with allViews, every view of the car's design is emptied too.
    /// </summary>
    public void Clear(bool allViews) {
        foreach (var element in elements) {
            Destroy(element.gameObject);
        }
        elements.Clear();
        selectedDecal = null;
        if (allViews && layers != null) {
            for (int v = 0; v < 3; v++) {
                layers.SetLayersForView(v, new List<CarDecalDesc>());
            }
        }
    }

    public void ClearAll() {
        Clear(true);
    }

    /// <summary>
    /// The row slides so the selected element stands at its middle.
    /// </summary>
    public IEnumerator CenterOnSelection() {
        yield return null;
        if (selectedDecal != null) {
            Transform row = elementPrefab.transform.parent;
            row.localPosition = new Vector3(-selectedDecal.transform.localPosition.x, row.localPosition.y, 0f);
        }
    }

    DecalsListElement Add(CarDecalDesc desc, int index) {
        var element = Instantiate(elementPrefab, elementPrefab.transform.parent);
        element.name = desc.decalId;
        element.decalDesc = desc;
        element.icon.spriteName = desc.decalId;
        element.icon.color = desc.color;
        element.OnClickElement += OnClickElement;
        element.gameObject.SetActive(true);
        elements.Insert(index, element);
        Layout();
        return element;
    }

    void Layout() {
        for (int i = 0; i < elements.Count; i++) {
            elements[i].transform.localPosition = new Vector3(i * cellWidth, 0f, 0f);
        }
    }

    void OnClickElement(DecalsListElement element) {
        selectedDecal = element;
        if (onClick != null) {
            onClick();
        }
    }

    void Move(int step) {
        int i = elements.IndexOf(selectedDecal);
        int j = i + step;
        if (i < 0 || j < 0 || j >= elements.Count) {
            return;
        }
        elements[i] = elements[j];
        elements[j] = selectedDecal;
        isChanged = true;
        Layout();
    }

    void Step(int step) {
        if (elements.Count == 0) {
            selectedDecal = null;
            return;
        }
        int i = elements.IndexOf(selectedDecal);
        selectedDecal = elements[i < 0 ? 0 : (i + step + elements.Count) % elements.Count];
    }
}
