/*
 * Sprite property whose constructor passes only the id to CProperty.
 */
namespace Framework.Logic{
	public class CSpriteProperty : CProperty {
		public CSpriteProperty(int id, string textureName, string maskName) : base(id) {
		}
	}
}
