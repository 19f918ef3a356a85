/*
 * Static registry of entities keyed by their id, updated together each frame. Init must run before
 * any other call, and Update walks the dictionary calling Update on every entity.
 */
using System.Collections.Generic;

namespace Framework.Logic
{
	public static class CWorld
	{
		private static CDictionary<int, CEntity> mEntities;

		public static void Init()
		{
			mEntities = new CDictionary<int, CEntity>();
		}

		public static void AddEntity(CEntity entity)
		{
			if( entity != null )
			{
				mEntities.Add(entity.GetId(), entity);
			}
		}

		public static void RemoveEntity(int id)
		{
			mEntities.Remove(id);
		}

		public static void RemoveAllEntities()
		{
			mEntities.Clear();
		}

		/// <summary>
		/// Returns null rather than failing when the id is unknown.
		/// </summary>
		public static CEntity GetEntity(int id)
		{
			CEntity entity = null;
			if( !mEntities.Get(id, out entity) )
			{
				return null;
			}
			else
			{	
				return entity;
			}
		}

		public static void Update(TTime elapsed)
		{
			CEntity entity = null;
			mEntities.BeginEnumeration();
			while( mEntities.Enumerate(ref entity) )
			{
				entity.Update(elapsed);
			}
		}

	} // Framework.Logic.CWorld
} // Framework.Logic
