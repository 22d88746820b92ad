/*
 * Page that only uses the base behaviour from ModalPage.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutPage : ModalPage
{
    
}
