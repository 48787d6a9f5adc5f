<%@ Application Codebehind="Global.asax.cs" Inherits="GarsonWeb.MvcApplication" Language="C#" %>
