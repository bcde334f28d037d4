/*
 * Adds a ToList extension that maps each object in an SFS array, in order, through a given
 * conversion function.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;

public static class SmartFoxExtensions {
	public static List<T> ToList<T> (this ISFSArray array, Func<ISFSObject, T> conversionFunc) {
		List<T> list = new List<T> (array.Size ());
		foreach( ISFSObject obj in array ) {
			T convertedObj = conversionFunc.Invoke (obj);
			list.Add (convertedObj);
		}
		return list;
	}
}
