/*
 * Acts as a scene-wide registry: MaterialChanger objects register through Add, and each
 * "EventChange" message calls ChangeEvent on every registered one. Instance and the listener are
 * set in Start, so registering through Instance only works once this has started.
 */
using System;
using System.Collections.Generic;
using com.ootii.Messages;
using UnityEngine;

namespace GartaRel
{
   public class MaterialChangerEventManager : MonoBehaviour
   {
      public static MaterialChangerEventManager Instance;

      void Start()
      {
         Instance = this;

         MessageDispatcher.AddListener("EventChange", ChangeEvent);
      }

      void OnDestroy()
      {
         MessageDispatcher.RemoveListener("EventChange", ChangeEvent);
      }

      public List<MaterialChanger> _MaterialChangers = new List<MaterialChanger>();

      /// <summary>
      /// A changer added twice is called twice per message.
      /// </summary>
      public void Add(MaterialChanger materialChanger)
      {
         _MaterialChangers.Add(materialChanger);
      }

      void ChangeEvent(IMessage rmessage)
      {
         foreach (MaterialChanger materialChanger in _MaterialChangers)
         {
            try
            {
               materialChanger.ChangeEvent();
            }
            catch (Exception e)
            {
               Debug.LogError(e);
            }
         }
      }
   }
}
