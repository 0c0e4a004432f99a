/*
 * Unity event-system data that carries one string payload alongside the base event system.
 */
using UnityEngine;

namespace Drareria
{
	using UnityEngine.EventSystems;
	public class VoxelBlockMessagesData : BaseEventData {
		
				public string custom_data;
		
				public VoxelBlockMessagesData(EventSystem eventSystem,string data)
			:base(eventSystem){
					custom_data = data;
				}
				
		}
	


}
