/*
 * Cutscene action that sets a scene item's visibility to the value given at construction, applying
 * it in a single Update.
 */
using System;

using IceCream;
using IceCream.SceneItems;

namespace Zenvozo.Gameplay.Cutscenes
{
  class ItemVisibilityAction : Action
  {
    SceneItem _item;
    bool _visibility;
    public ItemVisibilityAction(SceneItem item, bool visibility)
    {
      _item = item;
      _visibility = visibility;
    }
    public override bool Update()
    {
      _item.Visible = _visibility;
      return true;
    }
  }
}
