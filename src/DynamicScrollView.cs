using System.Collections.Generic;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;

public class DynamicScrollView : MonoBehaviour
{
    public GridLayoutGroup gridLayout;

    public void InitializeList(List<User> users)
    {
    }

    public void AddNewElement(User user)
    {
    }

    public void RemoveElementFromList(User user)
    {
    }
}
