using UnityEngine;

namespace RS
{
	/// <summary>
	/// リソース情報クラス.
	/// </summary>
	public class ResourceFile{
		/// <summary>
		/// The fields are set only in the constructor and exposed only through getters, so an
		/// instance never changes after creation.
		/// </summary>
		string m_resourcePath;
		/// <summary>
		/// Size and creation value are long, so they hold values beyond the int range.
		/// </summary>
		long m_resourceSize;
		long m_resourceCreate;
		string m_resourcepHash;
		int m_resourceStatus;
		int m_revisedResourceStatus;

		/// <summary>
		/// Initializes a new instance of the class with resourcePath[string]to resourceSize[long]to resourceCreate[long]to resourcepHash[string]to resourceStatus[int]to revisedResourceStatus[int].
		/// </summary>
		/// <param name='resourcePath'>
		/// Resource path.
		/// </param>
		/// <param name='resourceSize'>
		/// Resource size.
		/// </param>
		/// <param name='resourceCreate'>
		/// Resource create.
		/// </param>
		/// <param name='resourcepHash'>
		/// Resource p hash.
		/// </param>
		/// <param name='resourceStatus'>
		/// Resource status.
		/// </param>
		/// <param name='revisedResourceStatus'>
		/// Revised resource status.
		/// </param>
		public ResourceFile(string resourcePath, long resourceSize, long resourceCreate, string resourcepHash, int resourceStatus, int revisedResourceStatus ){
			// No argument is checked, so a null path or hash is stored as given.
			this.m_resourcePath = resourcePath;
			this.m_resourceSize = resourceSize;
			this.m_resourceCreate = resourceCreate;
			this.m_resourcepHash = resourcepHash;
			this.m_resourceStatus = resourceStatus;
			this.m_revisedResourceStatus = revisedResourceStatus;
		}

		#region プロパティ.

		/// <summary>
		/// Gets the resource path.
		/// </summary>
		/// <value>
		/// The resource path.
		/// </value>
		public string resourcePath {
			get {
				return this.m_resourcePath;
			}
		}

		/// <summary>
		/// Gets the size of the resource.
		/// </summary>
		/// <value>
		/// The _resource size.
		/// </value>
		public long resourceSize {
			get {
				return this.m_resourceSize;
			}
		}

		/// <summary>
		/// Gets the resource created.
		/// </summary>
		/// <value>
		/// The resource created.
		/// </value>
		public long resourceCreate {
			get {
				return this.m_resourceCreate;
			}
		}

		/// <summary>
		/// Gets the hash.
		/// </summary>
		/// <value>
		/// The hash.
		/// </value>
		public string hash {
			// Named hash, but it returns m_resourcepHash.
			get {
				return this.m_resourcepHash;
			}
		}

		/// <summary>
		/// Gets the resource status.
		/// </summary>
		/// <value>
		/// The resource status.
		/// </value>
		public int resourceStatus {
			get {
				return this.m_resourceStatus;
			}
		}

		/// <summary>
		/// Gets the revised_resource status.
		/// </summary>
		/// <value>
		/// The revised_resource status.
		/// </value>
		public int revised_resourceStatus {
			// Kept separately from resourceStatus; nothing here merges or compares the two.
			get {
				return this.m_revisedResourceStatus;
			}
		}

		#endregion

	}
}
