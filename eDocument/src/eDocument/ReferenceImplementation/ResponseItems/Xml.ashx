<%@ WebHandler Language="C#" Class="eDocument.ReferenceImplementation.ResponseItems.Xml" %>
