/*
 * Abstract common base for the scene controllers; it declares nothing beyond BaseBehavior.
 */
using UnityEngine;

public abstract class BaseSceneLogic : BaseBehavior {

}
