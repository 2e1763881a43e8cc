/*
 * A drop-down list that starts collapsed to zero height and hidden. Combox_Click shows the list
 * and tweens it open, and any left click that does not land on the object named ComBoBoxList
 * tweens it shut. Item_Click shows the chosen button's name as the label and passes it to
 * JSQController.UserJSQ's floor or wall handler.
 */
using UnityEngine;
using DG.Tweening;

public class Combox : MonoBehaviour
{

    public RectTransform ItemList;

    public Vector2 ListSize;

    public float AnimationSpeed = 0.2f;

    public UnityEngine.UI.Text ComboxText;

    void Start()
    {
        // Width comes from ListSize but height starts at 0, so the first open tweens from
        // collapsed.
        ItemList.sizeDelta = new Vector2(ListSize.x, 0);
        ItemList.gameObject.SetActive(false);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (ItemList.gameObject.activeSelf)
            {
                // With a BoxCollider a 3D ray from the main camera, limited to 10 units, is
                // tested. Otherwise a 2D ray with zero direction is cast at the raw screen point.
                // A hit on ComBoBoxList keeps the list open.
                if (ItemList.GetComponent<BoxCollider>() != null)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    Physics.Raycast(ray, out hit, 10);
                    if (hit.collider != null && hit.collider.gameObject.name == "ComBoBoxList")
                    {
                        return;
                    }
                }
                else
                {
                    RaycastHit2D hit = Physics2D.Raycast((Vector2)Input.mousePosition, Vector2.zero);
                    if (hit.collider != null && hit.collider.gameObject.name == "ComBoBoxList")
                    {
                        return;
                    }
                }                    
                Hide();
            }
        }
    }


    public void Combox_Click()
    {
        if (!ItemList.gameObject.activeSelf)
        {
            ItemList.gameObject.SetActive(true);
            // Snapping true rounds the tweened size to whole numbers.
            ItemList.DOSizeDelta(ListSize, AnimationSpeed, true);
        }
    }


    private void Hide()
    {
        // The list is deactivated only when the shrink tween completes, so the collapse stays
        // visible.
        ItemList.DOSizeDelta(new Vector2(ListSize.x, 0), AnimationSpeed, true).OnComplete(delegate
        {
            ItemList.gameObject.SetActive(false);
        });
    }

    public void Item_Click(UnityEngine.UI.Button Btn)
    {
        ComboxText.text = Btn.name;
        Hide();
        // Type 1 sends the choice to the floor handler; any other value sends it to the wall
        // handler.
        if(JSQController.UserJSQ.type == 1)
        {
            JSQController.UserJSQ.FloorCombox_Click(Btn.name);
        }else
        {
            JSQController.UserJSQ.WallCombox_Click(Btn.name);
        }
    }



}
