/*
 * Inspector-serialized holder of an entity's body transforms; its one field, the head, is
 * required.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class BodyParts
{
    [FormerlySerializedAs("headTransform"), Required(InfoMessageType.Error)] 
    public Transform head;
}
