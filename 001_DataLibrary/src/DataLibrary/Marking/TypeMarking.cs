/*
 * Fixed set of marking product groups, each with an Id, a Name used as the path segment in the
 * order and code URLs, and a Definition shown to users through ToString. The private constructor
 * means instances come only from the static members.
 */
using System.Collections.Generic;

namespace SelleRio
{
    /// <summary>
    /// Заготовка под всякие переиспользуемые константы и правила для печати и маркировки
    /// </summary>
    public class TypeMarking
    {
        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Definition { get; private set; }

        /// <summary>
        /// Each read of these properties builds a new object, so two reads are never
        /// reference-equal; compare Id or Name instead. Water, by contrast, is one shared instance.
        /// </summary>
        public static TypeMarking Light { get { return new TypeMarking(1, "lp", "Лёгкая промышленность"); } } //Лёгкая промышленность
        public static TypeMarking Shoes { get { return new TypeMarking(3, "shoes", "Обувь"); } } //Обувь
        public static TypeMarking Pharma { get { return new TypeMarking(4, "pharma", "Фармацевтическая промышленность"); } } //Фармацевтическая промышленность
        public static TypeMarking Tobaco { get { return new TypeMarking(5, "tobacco", "Табачная промышленность"); } } //Табачная промышленность
        public static TypeMarking Tires { get { return new TypeMarking(6, "tires", "Шины"); } } //Шины
        public static TypeMarking Photo { get { return new TypeMarking(7, "photo", "Фототовары"); } } //Фототовары
        public static TypeMarking Perfum { get { return new TypeMarking(8, "perfum", "Парфюмерная продукция"); } } // Парфюмерная продукция
        public static TypeMarking Milk { get { return new TypeMarking(9, "milk", "Молоко"); } } //Молоко
        public static TypeMarking Bicycle { get { return new TypeMarking(10, "bicycle", "Велосипеды и велосипедные рамы"); } } //Велосипеды и велосипедные рамы
        public static TypeMarking Wheelchairs { get { return new TypeMarking(11, "wheelchairs", "Кресла-коляски"); } } //Кресла-коляски
        public static TypeMarking Water = new TypeMarking(13, "water", "Упакованная вода"); //Упакованная вода

        private TypeMarking(int id, string name, string definition)
        {
            Id = id;
            Name = name;
            Definition = definition;
        }

        /// <summary>
        /// Returns a new list of eleven groups on each call; ids are not consecutive, as 2 and 12
        /// do not occur.
        /// </summary>
        public static List<TypeMarking> getAll()
        {
            return new List<TypeMarking>{Light, Shoes, Pharma, Tobaco, Tires, Photo, Perfum, Milk, Bicycle, Wheelchairs, Water};
        }

        public override string ToString()
        {
            return Definition;
        }
    }
}
