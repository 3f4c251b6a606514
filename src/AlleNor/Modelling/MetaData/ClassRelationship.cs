/*
 * Turns a database relationship into a serializable class-level relationship that names the
 * one-side and many-side entities and pairs their fields. GetClassRelationships converts a whole
 * list for one containing entity. Each conversion copies the reason and correlation id, then
 * orients the entity names and field pairs by whether the relationship is many-to-one or
 * one-to-many. Properties map to short XML attribute names for serialization.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using AlleNor.DBMS.MetaData;

namespace AlleNor.Modelling.MetaData
{
    [Serializable]
    public class ClassRelationship : Attribute
    {
        /// <summary>
        /// The source relationship is kept only for Init. As a private field it is not written by
        /// XML serialization, so deserialized instances carry only the copied values.
        /// </summary>
        private DBRelationship _UnderliningDBRelationship;
        private string _OneEntityName;
        private string _ManyEntityName;
        private List<OneToManyFieldPair> _FieldRelationships;
        private RelationshipReasonTypes _Reason;
        private string _CoRelationId;

        [XmlAttribute("CoR")]
        public string CoRelationId
        {
            get { return _CoRelationId; }
            set { _CoRelationId = value; }
        }

        [XmlAttribute("R")]
        public RelationshipReasonTypes Reason
        {
            get { return _Reason; }
            set { _Reason = value; }
        }

        [XmlArrayItem("FieldRelationship", typeof(OneToManyFieldPair))]
        [XmlArray]
        public List<OneToManyFieldPair> FieldRelationships
        {
            get { return _FieldRelationships; }
            set { _FieldRelationships = value; }
        }

        [XmlAttribute("ON")]
        public string OneEntityName
        {
            get { return _OneEntityName; }
            set { _OneEntityName = value; }
        }

        [XmlAttribute("MN")]
        public string ManyEntityName
        {
            get { return _ManyEntityName; }
            set { _ManyEntityName = value; }
        }

        /// <summary>
        /// Parameterless constructor for XML deserialization; all fields stay null or default until
        /// the serializer sets the properties.
        /// </summary>
        public ClassRelationship()
        {
        }

        public ClassRelationship(DBRelationship underliningDBRelationship, Entity containingEntity)
        {
            if (underliningDBRelationship == null)
            {
                throw new ArgumentNullException("underliningDBRelationship can't be null");
            }

            if (containingEntity == null)
            {
                throw new ArgumentNullException("containingEntity can't be null");
            }

            _UnderliningDBRelationship = underliningDBRelationship;

            // Reason and correlation id are copied before Init, which reads only the
            // relationship's type, entity name and columns.
            _Reason = _UnderliningDBRelationship.Reason;
            _CoRelationId = _UnderliningDBRelationship.CoRelationId;
            
            Init(containingEntity);
        }

        // **************************
        // * Private Methods Follow *
        // **************************

        private void Init(Entity ContainingEntity)
        {
            _FieldRelationships = new List<OneToManyFieldPair>(10);

            // The containing entity is the many side for ManyToOne and the one side for OneToMany.
            // Each column pair is flipped so the one-side field comes first; for example,
            // ManyToOne with Field CustomerId and RelatedField Id gives the pair (Id, CustomerId).
            switch ( _UnderliningDBRelationship.Type )
            {
                case TableRelationshipTypes.ManyToOne:
                    _OneEntityName = _UnderliningDBRelationship.EntityName;
                    _ManyEntityName = ContainingEntity.Name;
                    foreach ( ColumnPair columnPair in _UnderliningDBRelationship.IncludedColumns )
                    {
                        _FieldRelationships.Add( new OneToManyFieldPair( columnPair.RelatedField, columnPair.Field ) );
                    }
                    break;
                case TableRelationshipTypes.OneToMany:
                    _OneEntityName = ContainingEntity.Name;
                    _ManyEntityName = _UnderliningDBRelationship.EntityName;
                    foreach ( ColumnPair columnPair in _UnderliningDBRelationship.IncludedColumns )
                    {
                        _FieldRelationships.Add( new OneToManyFieldPair( columnPair.Field, columnPair.RelatedField ) );
                    }
                    break;
                default:
                    // Any other relationship type stops construction with NotImplementedException.
                    throw new NotImplementedException( @"Implementation only exists for One & Many relationships" );
            }
        }

        public static List<ClassRelationship> GetClassRelationships(List<DBRelationship> dbRelationships, Entity containingEntity)
        {
            // A null input list gives null, not an empty list. The containing entity is checked
            // only when there is a list to convert, and the result keeps the input order.
            List<ClassRelationship> classRelationships = null;

            if ( dbRelationships != null )
            {
                AlleNor.InputValidator.ArgumentNullCheck( containingEntity, "containingEntity" );
                classRelationships = new List<ClassRelationship>( dbRelationships.Count );

                foreach ( DBRelationship dbRelationship in dbRelationships )
                {
                    classRelationships.Add( new ClassRelationship( dbRelationship, containingEntity ) );
                }
            }

            return classRelationships;
        }
    }
}
