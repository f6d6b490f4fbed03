/*
 * Marker component; TextureOverlayZone reacts only to colliders carrying it on themselves or a
 * child.
 */
using UnityEngine;

public class TextureOverlayZoneTrigger : BaseBehavior {

}
