/*
 * Class-level attribute that tags an A/B test subject with a name. The private parameterless
 * constructor means a name must be given.
 */
using System;
using UnityEngine;
using JsonFx.Json;


namespace UI.Models
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ABSubjectNameAttribute : System.Attribute
	{
		public string subjectName;
		
		public ABSubjectNameAttribute(string name)
		{
			this.subjectName = name;
		}
		
		private ABSubjectNameAttribute()
		{
		}
	}
}
