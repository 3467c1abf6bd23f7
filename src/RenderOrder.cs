/*
 * Exposes the renderer's sorting layer and order in layer as serialized fields and keeps both
 * sides in sync: Reset copies the renderer's values into the fields, OnValidate pushes edited
 * fields to the renderer, and the setters update both.
 */
using UnityEngine;
using Object = UnityEngine.Object;

[ExecuteAlways]
[RequireComponent(typeof (MeshRenderer))]
public class RenderOrder : MonoBehaviour
{
    [SortingLayer]
    [SerializeField]
    private string _sortingLayer;
    [SerializeField]
    private int _orderInLayer;

    public string sortingLayer { 
        get { return GetComponent<Renderer>().sortingLayerName; }
        set { 
            _sortingLayer = value; 
            GetComponent<Renderer>().sortingLayerName = value; 
        }
    }
    public int orderInLayer { 
        get { return GetComponent<Renderer>().sortingOrder; }
        set { 
            _orderInLayer = value; 
            GetComponent<Renderer>().sortingOrder = value; 
        }
    }

    void Reset() {
        _sortingLayer = sortingLayer;
        _orderInLayer = orderInLayer;
    }

    void OnValidate() {
        sortingLayer = _sortingLayer;
        orderInLayer = _orderInLayer;
    }
}
