/*
 * Holds the read-only definition of one material item. It is built either as a weapon material
 * with an image key or as an evolution material with an evolution kind. The constructor chosen
 * sets the item type, and every other member only reads back what was stored.
 */
namespace Share
{
    using System;
    using UnityEngine;

    [Serializable]
    public class ItemMaterialParameterInformation
    {
        [SerializeField]
        private int _Id;
        [SerializeField]
        private string _Name;
        [SerializeField]
        private string _Description;
        [SerializeField]
        private RARITY _Rarity;
        [SerializeField]
        private ITEM_TYPE _Type;
        [SerializeField]
        private EVOLUTION_MATERIAL_TYPE _EvolutionType;
        [SerializeField]
        private string imagKey;

        /// <summary>
        /// Marks the item as WEAPON_MATERIAL; the evolution type keeps its default enum value.
        /// </summary>
        public ItemMaterialParameterInformation(int id, string name, string description, RARITY rarity, string imagKey = "")
        {
            this._Id = id;
            this._Name = name;
            this._Description = description;
            this._Rarity = rarity;
            this._Type = ITEM_TYPE.WEAPON_MATERIAL;
            this.imagKey = imagKey;
        }

        /// <summary>
        /// Chains to the first constructor with an empty image key, then overwrites the type with
        /// EVOLUTION_MATERIAL, so these two steps must run in this order.
        /// </summary>
        public ItemMaterialParameterInformation(int id, string name, string description, RARITY rarity, EVOLUTION_MATERIAL_TYPE evolutionType) : this(id, name, description, rarity, string.Empty)
        {
            this._Type = ITEM_TYPE.EVOLUTION_MATERIAL;
            this._EvolutionType = evolutionType;
        }

        public int id =>
            this._Id;

        public string name =>
            this._Name;

        public string description =>
            this._Description;

        public RARITY rarity =>
            this._Rarity;

        public ITEM_TYPE type =>
            this._Type;

        public EVOLUTION_MATERIAL_TYPE evolutionType =>
            this._EvolutionType;

        public string imageKey =>
            this.imagKey;
    }
}
