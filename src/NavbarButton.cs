/*
 * A subclass of SimpleButton that adds no members of its own.
 */
using UnityEngine;

public class NavbarButton : SimpleButton
{

}
