<%@ WebService Language="C#" Class="ExampleSite.ContentService" %>
