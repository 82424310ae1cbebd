<%@ Page Language="C#" Inherits="news" %>
