<%@ Application Language="C#" Inherits="eDocument.ReferenceImplementation.Global" %>
