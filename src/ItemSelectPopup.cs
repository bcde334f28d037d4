/*
 * Declares an empty MonoBehaviour with no members of its own.
 */
using ObjectPersistence;
using ContentManagementSystem;

using UnityEngine;

public class ItemSelectPopup : MonoBehaviour
{
}
