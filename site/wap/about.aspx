<%@ Page Language="C#" Inherits="wap_about" %>
